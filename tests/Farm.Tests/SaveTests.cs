/*
 * Checks the saves on the device. EncryptionService must encode the same JSON differently on each
 * call yet decode it back. A Player.json written straight through the codec's encryptor in a
 * CryptoStream must still load. A state save started by SaveState must write the document as it
 * stood at that call, even while the game keeps changing it.
 */
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using Gravity.Farm;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using Xunit;

/// <summary>The saves on the device: their encryption and what the worker thread writes.</summary>
public class SaveTests
{
    [Fact]
    public void EachSaveTakesItsOwnIVAndASaveOfTheEarlierFormStillLoads()
    {
        using var game = new GameHost();
        Assert.True(game.BootToStartButton(), game.Output);
        var encryption = EncryptionService.Instance;
        var player = DatabaseService.Instance.FindPlayer();
        var json = JsonConvert.SerializeObject(player, new StringEnumConverter());
        var first = encryption.EncodeString(json);
        // Two encodings of the same text must differ, and each must still decode to the original.
        Assert.NotEqual(first, encryption.EncodeString(json));
        Assert.Equal(json, encryption.DecodeString(first));

        // Player.json as the earlier form wrote it: whole blocks under the derived IV.
        game.Restart();
        // The player object is changed after Restart and then written in the earlier form;
        // disposing the writer chain flushes the final cipher block to the file.
        player.Gold = 1234;
        using (var file = File.Create(DatabaseService.Instance.PlayerDocPath))
        using (var crypto = new CryptoStream(file, encryption.Codec.CreateEncryptor(), CryptoStreamMode.Write))
        using (var writer = new StreamWriter(crypto))
        {
            writer.Write(JsonConvert.SerializeObject(player, new StringEnumConverter()));
        }
        // Starting the game loads that file, and the gold read back proves it was decoded.
        game.StartGame();
        Assert.Equal(1234, DatabaseService.Instance.FindPlayer().Gold);
    }

    [Fact]
    public void ASaveHoldsTheDocumentAsTheGameHandedItOver()
    {
        using var game = new GameHost();
        game.StartGame();
        var database = DatabaseService.Instance;
        var products = database.FindState().ProductStates;
        // The version is taken before the save; it growing shows that the worker has finished
        // writing.
        var version = database.metadataDoc.stateDocVersion;

        LocalServerService.Instance.SaveState();
        // The game goes on changing the document while the worker writes it.
        for (int i = 0; i < 10000; i++)
        {
            products["Product_" + i] = new SpeciesProductState { Id = "Product_" + i };
        }
        // SpinUntil waits up to 2000 ms and also stops early on any engine error, which the next
        // line reports.
        Assert.True(SpinWait.SpinUntil(() => database.metadataDoc.stateDocVersion > version || EngineHost.Errors.Count > 0, 2000));
        Assert.Empty(EngineHost.Errors);
        // Product_0 was added after SaveState was called, so the saved state must not contain it.
        Assert.DoesNotContain("Product_0", database.LoadFromJson<State>(database.StateDocPath).ProductStates.Keys);
    }
}
