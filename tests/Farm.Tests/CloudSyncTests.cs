/*
 * Checks cloud save sync against the Online fixture, whose server records the message codes it
 * receives and keeps one stored package per device id. Replies subscribes to the reply events of
 * ClientNetworkService and logs each reply as text, in order. The tests cover a new account
 * uploading its whole package, a later sync sending a diff or nothing, a rejected diff leading to
 * a full upload, and a fresh installation downloading the stored package before syncing from it.
 * AssertTheServerHoldsTheDevicesDocuments closes each test by comparing the device's four
 * documents with the server's by docVersion and by JSON content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Gravity.Farm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class CloudSyncTests
{
    /// <summary>The cloud replies the client handled, in order.</summary>
    sealed class Replies : IDisposable
    {
        /// <summary>
        /// Entries look like "Upload Success": the reply kind followed by the result.
        /// </summary>
        public readonly List<string> List = new List<string>();
        /// <summary>
        /// The package carried by the last download reply, or null while none has arrived.
        /// </summary>
        public CloudDocumentPackage Downloaded;
        /// <summary>
        /// The delegates are kept in fields so that Dispose can remove the very instances it added;
        /// a new lambda would not match them.
        /// </summary>
        readonly Action<CloudStorageResult, CloudDocumentPackage> download;
        readonly Action<CloudStorageResult> upload, sync;

        public Replies()
        {
            var service = ClientNetworkService.Instance;
            service.ReplyDownloadCloudDocumentEvent += download = (result, package) => { List.Add("Download " + result); Downloaded = package; };
            service.ReplyUploadCloudDocumentEvent += upload = result => List.Add("Upload " + result);
            service.ReplySyncCloudDocumentEvent += sync = result => List.Add("Sync " + result);
        }

        public void Dispose()
        {
            var service = ClientNetworkService.Instance;
            service.ReplyDownloadCloudDocumentEvent -= download;
            service.ReplyUploadCloudDocumentEvent -= upload;
            service.ReplySyncCloudDocumentEvent -= sync;
        }
    }

    static NetMsgCode[] Cloud(Online online)
    {
        // Filters by the numeric order of NetMsgCode: codes at or above Download_CloudDocument
        // count as cloud messages, kept in the order they appear in Received.
        return online.Server.Received.Where(code => code >= NetMsgCode.Download_CloudDocument).ToArray();
    }

    static CloudDocument[] Documents(CloudDocumentPackage package)
    {
        // The fixed order player, inventory, state, version lets the device's and the server's
        // documents be paired with Zip.
        return new[] { package.player, package.inventory, package.state, package.version };
    }

    static CloudDocumentPackage Stored(Online online)
    {
        return online.Server.Find(SystemInfo.deviceUniqueIdentifier).Documents;
    }

    static void AssertTheServerHoldsTheDevicesDocuments(Online online)
    {
        // CreateDocumentPackage builds the device's current package, and Zip pairs it with the
        // stored one document by document.
        foreach (var (device, server) in Documents(DatabaseService.Instance.CreateDocumentPackage()).Zip(Documents(Stored(online))))
        {
            Assert.Equal(device.docVersion, server.docVersion);
            // The data is compared as parsed JSON, so property order and whitespace do not matter;
            // the server's text becomes the failure message.
            Assert.True(JToken.DeepEquals(JToken.Parse(device.data), JToken.Parse(server.data)), server.data);
        }
    }

    /// <summary>Unlocks a fruit tree slot for gold and waits until the device saved it.</summary>
    static void UnlockASpecies()
    {
        // The snapshot's docVersions are the baseline that the wait below compares against.
        var before = DatabaseService.Instance.CreateDocumentPackage();
        // Starts at Fail, so a missing reply also fails the final assert.
        var result = FarmResult.Fail;
        Action<FarmResult, FarmSystemType, int> reply = (farmResult, farm, id) => result = farmResult;
        ClientService.Instance.ReplyUnlockSpeciesEvent += reply;
        ClientService.Instance.ServerService.UnlockSpecies(FarmSystemType.Fruiter);
        Assert.True(Online.Pump(() =>
        {
            var now = DatabaseService.Instance.CreateDocumentPackage();
            // Both the player document (gold paid) and the state document (slot opened) must have
            // a higher docVersion before this returns, so the next sync sees both changes.
            return now.player.docVersion > before.player.docVersion && now.state.docVersion > before.state.docVersion;
        }));
        ClientService.Instance.ReplyUnlockSpeciesEvent -= reply;
        Assert.Equal(FarmResult.Success, result);
    }

    static Online StartAndUpload(out Replies replies)
    {
        var online = new Online();
        online.StartGame();
        replies = new Replies();
        var list = replies.List;
        // The boot scene's syncPeriod is 10 s: 500 frames.
        Assert.True(Online.Pump(() => list.Contains("Upload Success"), 700), online.Game.Output);
        return online;
    }

    [Fact]
    public void TheFirstSyncOfANewAccountUploadsTheWholePackage()
    {
        using var online = StartAndUpload(out var replies);
        using var _ = replies;
        // A new account makes the server receive a download first and then one full upload, with
        // no sync message.
        Assert.Equal(new[] { NetMsgCode.Download_CloudDocument, NetMsgCode.Upload_CloudDocument }, Cloud(online));
        AssertTheServerHoldsTheDevicesDocuments(online);
    }

    [Fact]
    public void AfterAFarmActionASyncSendsADiffAndWithoutAChangeNothing()
    {
        using var online = StartAndUpload(out var replies);
        using var _ = replies;
        UnlockASpecies();
        CloudStorageService.Instance.Sync();
        // A second sync before the reply (no frame runs to handle it) waits for it.
        Assert.True(SpinWait.SpinUntil(() => Cloud(online).Last() == NetMsgCode.Sync_CloudDocument, 2000));
        CloudStorageService.Instance.Sync();
        // Gives a possible extra cloud message up to 500 ms to arrive; the result is not asserted,
        // and the asserts below show that only one Sync reply came.
        SpinWait.SpinUntil(() => Cloud(online).Length > 3, 500);
        Assert.True(Online.Pump(() => replies.List.Contains("Sync Success")), online.Game.Output);
        // Runs twenty more frames with a condition that never holds, so a late reply would still
        // reach the list before it is checked.
        Online.Pump(() => false, 20);
        Assert.Equal(new[] { "Upload Success", "Sync Success" }, replies.List);
        Assert.Equal(NetMsgCode.Sync_CloudDocument, Cloud(online).Last());
        AssertTheServerHoldsTheDevicesDocuments(online);

        var sent = Cloud(online).Length;
        CloudStorageService.Instance.Sync();
        // With no change since the last sync, the client logs changed=False, and the count below
        // shows that it sent nothing.
        Assert.True(Online.Pump(() => online.Game.Output.Contains("changed=False")), online.Game.Output);
        Online.Pump(() => false, 20);
        Assert.Equal(sent, Cloud(online).Length);
    }

    [Fact]
    public void ARejectedDiffMakesTheNextSyncAFullUpload()
    {
        using var online = StartAndUpload(out var replies);
        using var _ = replies;
        // A version mismatch (the client handles every rejection alike).
        Stored(online).player.docVersion++;
        UnlockASpecies();
        CloudStorageService.Instance.Sync();
        Assert.True(Online.Pump(() => replies.List.Contains("Sync InvalidVersion")), online.Game.Output);
        CloudStorageService.Instance.Sync();
        // Two Upload Success entries in total: the first start's upload and the full upload that
        // follows the rejection.
        Assert.True(Online.Pump(() => replies.List.Count(reply => reply == "Upload Success") == 2), online.Game.Output);

        // Skip(1) drops the first download; what follows is the first upload, the rejected sync
        // and the full upload.
        Assert.Equal(new[] { NetMsgCode.Upload_CloudDocument, NetMsgCode.Sync_CloudDocument, NetMsgCode.Upload_CloudDocument }, Cloud(online).Skip(1));
        AssertTheServerHoldsTheDevicesDocuments(online);
    }

    [Fact]
    public void ASecondDeviceOfTheAccountReceivesTheStoredPackageAndSyncsFromIt()
    {
        using var online = StartAndUpload(out var replies);
        // The first recorder is disposed so that second logs only the replies of the new start.
        replies.Dispose();
        // The stored package is serialized here, before the second start, to compare with what
        // that start downloads.
        var stored = JsonConvert.SerializeObject(Stored(online));
        // A new installation on the same device: the saves are gone, the device's id stays.
        online.Game.Restart();
        // Every file but device-id is deleted.
        foreach (var file in Directory.GetFiles(GameHost.DataPath).Where(file => Path.GetFileName(file) != "device-id"))
        {
            File.Delete(file);
        }

        using var second = new Replies();
        online.StartGame();
        Assert.True(Online.Pump(() => second.Downloaded != null), online.Game.Output);
        // The downloaded package must match the stored one as serialized text.
        Assert.Equal(stored, JsonConvert.SerializeObject(second.Downloaded));
        CloudStorageService.Instance.Sync();
        Assert.True(Online.Pump(() => second.List.Contains("Sync Success")), online.Game.Output);
        // A download followed by a sync, with no upload: the downloaded package became the base
        // the diff was built on.
        Assert.Equal(new[] { "Download Success", "Sync Success" }, second.List);
        AssertTheServerHoldsTheDevicesDocuments(online);
    }
}
