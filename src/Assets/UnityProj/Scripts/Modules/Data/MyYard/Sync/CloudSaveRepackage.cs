/*
 * Bundles the four cloud-synced documents (player, inventory, state and version), either as full
 * CloudDocument snapshots or as CloudPatch deltas. Both constructors fill every slot with an empty
 * object, so a fresh package never holds null members and callers can set fields directly.
 */
namespace Gravity.Farm
{
    #region ClientSendPackage
    /// <summary>
    /// 云存储的文档包
    /// </summary>
    public class CloudDocumentPackage
    {
        public CloudDocument player;
        public CloudDocument inventory;
        public CloudDocument state;
        public CloudDocument version;

        public CloudDocumentPackage()
        {
            player = new CloudDocument();
            inventory = new CloudDocument();
            state = new CloudDocument();
            version = new CloudDocument();
        }
    }

    /// <summary>
    /// 增量推送数据包
    /// </summary>
    public class CloudPatchPackage
    {
        public CloudPatch player;
        public CloudPatch inventory;
        public CloudPatch state;
        public CloudPatch version;

        public CloudPatchPackage()
        {
            player = new CloudPatch();
            inventory = new CloudPatch();
            state = new CloudPatch();
            version = new CloudPatch();
        }
    }
    #endregion
}
