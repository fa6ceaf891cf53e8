/*
 * Holds the client's networked game-state types and the request sender. Each state class keeps
 * private fields behind setters that pass a slot number to SetProperty and then raise
 * PropertyChanged. Serialize writes a one-byte mask followed by only the fields whose bit is set,
 * then clears the mask; Deserialize reads the mask and assigns just those fields through the same
 * setters, so listeners hear about every incoming value. ServerNetworkServiceProxy builds each
 * request as a 16-bit NetMsgCode plus an optional payload, passes it through a MessageCodec and
 * sends it reliable and ordered over one shared NetClient. The plain argument and reply classes
 * are the payloads those requests and replies carry.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Gravity.DataBinding;

namespace Gravity.Farm
{
    //玩法系统引用到的类（脚本化中央集权系统）
    [MessageCodeGeneration(true, true)]
    public class MissionMessage : MarkableObject, IMessage, INotifyPropertyChanged, IMissionMessage
    {
        /// <summary>
        /// Slot 0: Serialize and Deserialize test bit 0x1 for this field, matching the 0 passed to
        /// SetProperty below.
        /// </summary>
        private int missionID;
        public int MissionID
        {
            get { return missionID; }
            set
            {
                // The third argument is the field's slot n, and the wire code tests bit 1 << n for
                // the same field; changing a slot here without changing the mask tests in
                // Serialize and Deserialize puts values under the wrong bit.
                SetProperty(ref missionID, value, 0);
                // Runs after every assignment, whatever SetProperty decided, so listeners are told
                // even when the same value is set again.
                NotifyPropertyChanged("MissionID");
            }
        }

        private int currentValue;
        public int CurrentValue
        {
            get { return currentValue; }
            set
            {
                SetProperty(ref currentValue, value, 1);
                NotifyPropertyChanged("CurrentValue");
            }
        }

        private MissionState state;
        public MissionState State
        {
            get { return state; }
            set
            {
                SetProperty(ref state, value, 2);
                NotifyPropertyChanged("State");
            }
        }
    
        /// <summary>
        /// Writes a delta: one mask byte, then in slot order only the fields whose bit is set. For
        /// example, after CurrentValue and State are set the mask is 0x6, and the output is the
        /// byte 6, the CurrentValue int and State as an int; MissionID is left out.
        /// </summary>
        public void Serialize(NetBuffer buffer)
        {
            // The mask is cast to a byte, so only slots 0 to 7 can reach the wire; a type with a
            // ninth tracked field would need a wider mask.
            buffer.Write((byte)dirtyFlags);
            if ((dirtyFlags & 0x1) != 0)
                buffer.Write(MissionID);
            if ((dirtyFlags & 0x2) != 0)
                buffer.Write(CurrentValue);
            // Enums go on the wire as their int value and Deserialize casts it back, so
            // renumbering MissionState changes what earlier data means.
            if ((dirtyFlags & 0x4) != 0)
                buffer.Write((int)State);
            // Clearing after writing makes each call send only what changed since the previous
            // one; calling Serialize twice with no set in between writes just a zero byte the
            // second time.
            dirtyFlags = 0;
        }

        /// <summary>
        /// Must read in exactly the order Serialize writes, since the buffer carries no field
        /// names; a mask of 0x6 skips MissionID, reads CurrentValue, then State, and leaves
        /// MissionID at its current value.
        /// </summary>
        public void Deserialize(NetBuffer buffer)
        {
            byte mask = buffer.ReadByte();
            if ((mask & 0x1) != 0)
                MissionID = buffer.ReadInt32();
            if ((mask & 0x2) != 0)
                CurrentValue = buffer.ReadInt32();
            // C# accepts any int in an enum cast, so a value MissionState doesn't define is stored
            // as it arrives.
            if ((mask & 0x4) != 0)
                State = (MissionState)buffer.ReadInt32();
        }

        /// <summary>
        /// Handlers receive this object and the property name string passed to
        /// NotifyPropertyChanged.
        /// </summary>
        public event Action<object, string> PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot leave it null at call time.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, propertyName);
        }
    }

        //广告系统状态
        [MessageCodeGeneration(true, true)]
        public class AdvertisementItemState : MarkableObject, IMessage, INotifyPropertyChanged
        {
            //1.配置ID
            private string itemID;
            /// <summary>
            /// Slot 0 and mask bit 0x1; the string goes out through the buffer's string write and
            /// comes back through ReadString.
            /// </summary>
            public string ItemID
            {
                get { return itemID; }
                set
                {
                    SetProperty(ref itemID, value, 0);
                    NotifyPropertyChanged("ItemID");
                }
            }
            
            //2.已观看次数
            private int viewCount;
            /// <summary>
            /// Slot 1, bit 0x2; a plain 32-bit int on the wire.
            /// </summary>
            public int ViewCount
            {
                get { return viewCount; }
                set
                {
                    SetProperty(ref viewCount, value, 1);
                    NotifyPropertyChanged("ViewCount");
                }
            }
        
            //3.开始时间
            private DateTime startTime;
            /// <summary>
            /// Slot 2, bit 0x4; written with the buffer's DateTime overload and read back with
            /// ReadDateTime, which must stay a matching pair.
            /// </summary>
            public DateTime StartTime
            {
                get { return startTime; }
                set
                {
                    SetProperty(ref startTime, value, 2);
                    NotifyPropertyChanged("StartTime");
                }
            }
            
            //4.状态
            private AdsItemSate itemState;
            /// <summary>
            /// Slot 3, bit 0x8, the highest bit this type uses.
            /// </summary>
            public AdsItemSate ItemState
            {
                get { return itemState; }
                set
                {
                    SetProperty(ref itemState, value, 3);
                    NotifyPropertyChanged("ItemState");
                }
            }
            
            /// <summary>
            /// Same delta layout as MissionMessage with four slots: a mask of 0xF writes the
            /// string, the view count, the time and the state int in that order, while a mask of
            /// 0x2 writes only the mask byte and ViewCount.
            /// </summary>
            public void Serialize(NetBuffer buffer)
            {
                buffer.Write((byte)dirtyFlags);
		        if ((dirtyFlags & 0x1) != 0)
			        buffer.Write(ItemID);
		        if ((dirtyFlags & 0x2) != 0)
			        buffer.Write(ViewCount);
		        if ((dirtyFlags & 0x4) != 0)
			        buffer.Write(StartTime);
                if ((dirtyFlags & 0x8) != 0)
		        	buffer.Write((int)ItemState);
                // Resets every bit after writing, so the next call sends only later changes.
                dirtyFlags =0;
            }
        
            /// <summary>
            /// Reads fields in the order Serialize writes them; reading out of step would shift
            /// every later value into the wrong field.
            /// </summary>
            public void Deserialize(NetBuffer buffer)
            {
		        byte mask = buffer.ReadByte();
		        if ((mask & 0x1) != 0)
			        ItemID = buffer.ReadString();
		        if ((mask & 0x2) != 0)
			        ViewCount = buffer.ReadInt32();
		        if ((mask & 0x4) != 0)
			        StartTime = buffer.ReadDateTime();
                if ((mask & 0x8) != 0)
			        ItemState = (AdsItemSate)buffer.ReadInt32();
            }

            public event Action<object, string> PropertyChanged;

            /// <summary>
            /// Copies the delegate before testing it, the same pattern as in MissionMessage.
            /// </summary>
            protected void NotifyPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, propertyName);
            }
        }

        //目标任务奖励项
        [MessageCodeGeneration(true, true)]
        public class TargetRewardItem : MarkableObject, IMessage, INotifyPropertyChanged
        {
            //1.奖励的物品类型
            private ItemType itemType;
            /// <summary>
            /// Slot 0 is the reward's ItemType, sent as an int and cast back on read.
            /// </summary>
            public ItemType ItemType
            {
                get { return itemType; }
                set
                {
                    SetProperty(ref itemType, value, 0);
                    NotifyPropertyChanged("ItemType");
                }
            }
            //2.物品ID
            private string itemID;
            public string ItemID
            {
                get { return itemID; }
                set
                {
                    SetProperty(ref itemID, value, 1);
                    NotifyPropertyChanged("ItemID");
                }
            }
            //3.数量
            private int itemAmount;
            public int ItemAmount
            {
                get { return itemAmount; }
                set
                {
                    SetProperty(ref itemAmount, value, 2);
                    NotifyPropertyChanged("ItemAmount");
                }
            }
            
            /// <summary>
            /// Writes the mask byte, then the type int, the ID string and the amount, each only
            /// when its bit is set; if ItemID and ItemAmount were both set, the mask is 0x6 and the
            /// output is byte 6, the ID string, then the amount.
            /// </summary>
            public void Serialize(NetBuffer buffer)
            {
                buffer.Write((byte)dirtyFlags);
                if ((dirtyFlags & 0x1) != 0)
                    buffer.Write((int)ItemType);
                if ((dirtyFlags & 0x2) != 0)
                    buffer.Write(ItemID);
                if ((dirtyFlags & 0x4) != 0)
                    buffer.Write(ItemAmount);
                // Cleared only after all bits are tested; clearing first would send an empty mask.
                dirtyFlags = 0;
            }

            /// <summary>
            /// Mirrors Serialize field for field; each field read raises its own PropertyChanged
            /// through the setter.
            /// </summary>
            public void Deserialize(NetBuffer buffer)
            {
                byte mask = buffer.ReadByte();
                if ((mask & 0x1) != 0)
                    ItemType = (ItemType)buffer.ReadInt32();
                if ((mask & 0x2) != 0)
                    ItemID = buffer.ReadString();
                if ((mask & 0x4) != 0)
                    ItemAmount = buffer.ReadInt32();
            }

            public event Action<object, string> PropertyChanged;

            protected void NotifyPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, propertyName);
            }
        }
        
        //农场系统状态
        [MessageCodeGeneration(true, true)]
        public class FarmSystemState : MarkableObject, IMessage, INotifyPropertyChanged
        {
            //1.农场系统的类别
            private FarmSystemType farmType;
            public FarmSystemType FarmType
            {
                get { return farmType; }
                set
                {
                    SetProperty(ref farmType, value, 0);
                    NotifyPropertyChanged("FarmType");
                }
            }
            
            //2.农场系统的ID
            private int id;
            /// <summary>
            /// Slot 1, bit 0x2, written as a 32-bit int.
            /// </summary>
            public int Id
            {
                get { return id; }
                set
                {
                    SetProperty(ref id, value, 1);
                    NotifyPropertyChanged("Id");
                }
            }
            
            //3.是否解锁
            private bool isUnlock;
            public bool IsUnlock
            {
                get { return isUnlock; }
                set
                {
                    SetProperty(ref isUnlock, value, 2);
                    NotifyPropertyChanged("IsUnlock");
                }
            }
            
            //4.上次领取金币的时间
            private DateTime goldClaimTime;
            /// <summary>
            /// Slot 3, bit 0x8; uses the same DateTime write and read pair as
            /// AdvertisementItemState.StartTime.
            /// </summary>
            public DateTime GoldClaimTime
            {
                get { return goldClaimTime; }
                set
                {
                    SetProperty(ref goldClaimTime, value, 3);
                    NotifyPropertyChanged("GoldClaimTime");
                }
            }
            
            //5.鱼铁使用中的皮肤id
            private string railSkin;
            /// <summary>
            /// Slot 4, bit 0x10.
            /// </summary>
            public String RailSkin
            {
                get { return railSkin; }
                set
                {
                    SetProperty(ref railSkin, value, 4);
                    NotifyPropertyChanged("RailSkin");
                }
            }

            //6：当前装备的装饰物id,使用坐标区分
            private SkinPosition decorateFlag;
            /// <summary>
            /// Slot 5, bit 0x20; the SkinPosition value travels as an int.
            /// </summary>
            public SkinPosition DecorateFlag
            {
                get { return decorateFlag; }
                set
                {
                    SetProperty(ref decorateFlag, value, 5);
                    NotifyPropertyChanged("DecorateFlag");
                }
            }

            //7：数量
            private int speciesCount;
            /// <summary>
            /// Slot 6, bit 0x40, the last of the seven slots in use, leaving only bit 0x80 free in
            /// the one-byte mask.
            /// </summary>
            public int SpeciesCount
            {
                get { return speciesCount; }
                set
                {
                    SetProperty(ref speciesCount, value, 6);
                    NotifyPropertyChanged("SpeciesCount");
                }
            }
            
            /// <summary>
            /// Writes up to seven fields after the mask byte. For example, a mask of 0x48
            /// (GoldClaimTime and SpeciesCount set) writes byte 72, the DateTime, then the count;
            /// FarmType, Id, IsUnlock, RailSkin and DecorateFlag are skipped.
            /// </summary>
            public void Serialize(NetBuffer buffer)
            {
                buffer.Write((byte)dirtyFlags);
                if ((dirtyFlags & 0x1) != 0)
                    buffer.Write((int)FarmType);
                if ((dirtyFlags & 0x2) != 0)
                    buffer.Write(Id);
                // The bool goes through the buffer's boolean write, paired with ReadBoolean in
                // Deserialize.
                if ((dirtyFlags & 0x4) != 0)
                    buffer.Write(IsUnlock);
                if ((dirtyFlags & 0x8) != 0)
                    buffer.Write(GoldClaimTime);
                if ((dirtyFlags & 0x10) != 0)
                    buffer.Write(RailSkin);
                if ((dirtyFlags & 0x20) != 0)
                    buffer.Write((int)DecorateFlag);
                if ((dirtyFlags & 0x40) != 0)
                    buffer.Write(SpeciesCount);
                // Reset after the last bit test so the next call starts a fresh delta.
                dirtyFlags = 0;
            }

            /// <summary>
            /// Each bit gates one read, in slot order, so the bytes consumed are exactly those
            /// Serialize wrote for the same mask.
            /// </summary>
            public void Deserialize(NetBuffer buffer)
            {
                byte mask = buffer.ReadByte();
                if ((mask & 0x1) != 0)
                    FarmType = (FarmSystemType)buffer.ReadInt32();
                if ((mask & 0x2) != 0)
                    Id = buffer.ReadInt32();
                if ((mask & 0x4) != 0)
                    IsUnlock = buffer.ReadBoolean();
                if ((mask & 0x8) != 0)
                    GoldClaimTime = buffer.ReadDateTime();
                if ((mask & 0x10) != 0)
                    RailSkin = buffer.ReadString();
                if ((mask & 0x20) != 0)
                    DecorateFlag = (SkinPosition)buffer.ReadInt32();
                if ((mask & 0x40) != 0)
                    SpeciesCount = buffer.ReadInt32();
            }

            public event Action<object, string> PropertyChanged;

            protected void NotifyPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, propertyName);
            }
        }
        
        //物种状态
        [MessageCodeGeneration(true, true)]
        public class SpeciesState : MarkableObject, IMessage, INotifyPropertyChanged
        {
            //1.物种的类别
            private SpeciesType speciesType;
            /// <summary>
            /// Slot 0, bit 0x1; sent as the enum's int value.
            /// </summary>
            public SpeciesType SpeciesType
            {
                get { return speciesType; }
                set
                {
                    SetProperty(ref speciesType, value, 0);
                    NotifyPropertyChanged("SpeciesType");
                }
            }
            
            //2.所在的农场系统类别
            private FarmSystemType farm;
            /// <summary>
            /// Slot 1, the farm type this species belongs to, sent as an int.
            /// </summary>
            public FarmSystemType Farm
            {
                get { return farm; }
                set
                {
                    SetProperty(ref farm, value, 1);
                    NotifyPropertyChanged("Farm");
                }
            }
            
            //3.物种的ID
            private int id;
            public int Id
            {
                get { return id; }
                set
                {
                    SetProperty(ref id, value, 2);
                    NotifyPropertyChanged("Id");
                }
            }
            
            //4.是否解锁
            private bool isUnlock;
            public bool IsUnlock
            {
                get { return isUnlock; }
                set
                {
                    SetProperty(ref isUnlock, value, 3);
                    NotifyPropertyChanged("IsUnlock");
                }
            }
            
            //5.序列ID
            private int seqID;
            /// <summary>
            /// Slot 4, bit 0x10.
            /// </summary>
            public int SeqID
            {
                get { return seqID; }
                set
                {
                    SetProperty(ref seqID, value, 4);
                    NotifyPropertyChanged("SeqID");
                }
            }

            //6.当前产出状态
            private int currentState;
            /// <summary>
            /// Slot 5, bit 0x20; a plain int rather than an enum, so no cast is involved on read.
            /// </summary>
            public int CurrentState
            {
                get { return currentState; }
                set
                {
                    SetProperty(ref currentState, value, 5);
                    NotifyPropertyChanged("CurrentState");
                }
            }
        
            /// <summary>
            /// Writes the mask and then up to six fields; SpeciesType and Farm are both enums
            /// written as ints, so a mask of 0x3 sends byte 3 and two ints.
            /// </summary>
            public void Serialize(NetBuffer buffer)
            {
                buffer.Write((byte)dirtyFlags);
                if ((dirtyFlags & 0x1) != 0)
                    buffer.Write((int)SpeciesType);
                if ((dirtyFlags & 0x2) != 0)
                    buffer.Write((int)Farm);
                if ((dirtyFlags & 0x4) != 0)
                    buffer.Write(Id);
                if ((dirtyFlags & 0x8) != 0)
                    buffer.Write(IsUnlock);
                if ((dirtyFlags & 0x10) != 0)
                    buffer.Write(SeqID);
                if ((dirtyFlags & 0x20) != 0)
                    buffer.Write(CurrentState);
                dirtyFlags = 0;
            }

            /// <summary>
            /// Reads in the same slot order; for mask 0x3 it consumes two ints and assigns
            /// SpeciesType and Farm, leaving Id, IsUnlock, SeqID and CurrentState untouched.
            /// </summary>
            public void Deserialize(NetBuffer buffer)
            {
                byte mask = buffer.ReadByte();
                if ((mask & 0x1) != 0)
                    SpeciesType = (SpeciesType)buffer.ReadInt32();
                if ((mask & 0x2) != 0)
                    Farm = (FarmSystemType)buffer.ReadInt32();
                if ((mask & 0x4) != 0)
                    Id = buffer.ReadInt32();
                if ((mask & 0x8) != 0)
                    IsUnlock = buffer.ReadBoolean();
                if ((mask & 0x10) != 0)
                    SeqID = buffer.ReadInt32();
                if ((mask & 0x20) != 0)
                    CurrentState = buffer.ReadInt32();
            }

            public event Action<object, string> PropertyChanged;

            protected void NotifyPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, propertyName);
            }
        }
        
        //物种产出状态
        [MessageCodeGeneration(true, true)]
        public class SpeciesProductState : MarkableObject, IMessage, INotifyPropertyChanged
        {
            //1.物品ID
            private string id;
            /// <summary>
            /// Slot 0, bit 0x1; this Id is a string, unlike the int Id fields of the farm and
            /// species types.
            /// </summary>
            public string Id
            {
                get { return id; }
                set
                {
                    SetProperty(ref id, value, 0);
                    NotifyPropertyChanged("Id");
                }
            }
            
            //2.物品数量
            private int count;
            public int Count
            {
                get { return count; }
                set
                {
                    SetProperty(ref count, value, 1);
                    NotifyPropertyChanged("Count");
                }
            }
            
            /// <summary>
            /// Two-slot delta: mask 0x1 sends the Id string, 0x2 the count, 0x3 both in that order,
            /// and 0x0 only the mask byte.
            /// </summary>
            public void Serialize(NetBuffer buffer)
            {
                buffer.Write((byte)dirtyFlags);
                if ((dirtyFlags & 0x1) != 0)
                    buffer.Write(Id);
                if ((dirtyFlags & 0x2) != 0)
                    buffer.Write(Count);
                dirtyFlags = 0;
            }

            /// <summary>
            /// Reads the Id before the count whenever both bits are set, matching Serialize.
            /// </summary>
            public void Deserialize(NetBuffer buffer)
            {
                byte mask = buffer.ReadByte();
                if ((mask & 0x1) != 0)
                    Id = buffer.ReadString();
                if ((mask & 0x2) != 0)
                    Count = buffer.ReadInt32();
            }

            public event Action<object, string> PropertyChanged;

            protected void NotifyPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, propertyName);
            }
        }
        
        //装扮皮肤数据
        [MessageCodeGeneration(true, true)]
        public class SkinState : MarkableObject, IMessage, INotifyPropertyChanged
        {
            //1.2d皮肤id
            private string skinID;
            /// <summary>
            /// Slot 0, bit 0x1, the skin's string ID.
            /// </summary>
            public string SkinID
            {
                get { return skinID; }
                set
                {
                    SetProperty(ref skinID, value, 0);
                    NotifyPropertyChanged("SkinID");
                }
            }
            
            //2.皮肤解锁状态
            private UnlockState unlockState;
            /// <summary>
            /// Slot 1, bit 0x2; the UnlockState value is sent as an int.
            /// </summary>
            public UnlockState UnlockState
            {
                get { return unlockState; }
                set
                {
                    SetProperty(ref unlockState, value, 1);
                    NotifyPropertyChanged("UnlockState");
                }
            }
            
            /// <summary>
            /// Writes the mask, the skin ID string when bit 0x1 is set and the unlock state int
            /// when bit 0x2 is set, then clears the mask.
            /// </summary>
            public void Serialize(NetBuffer buffer)
            {
                buffer.Write((byte)dirtyFlags);
                if ((dirtyFlags & 0x1) != 0)
                    buffer.Write(SkinID);
                if ((dirtyFlags & 0x2) != 0)
                    buffer.Write((int)UnlockState);
                dirtyFlags = 0;
            }

            /// <summary>
            /// Reads the same two optional fields in the same order; each assignment raises
            /// PropertyChanged.
            /// </summary>
            public void Deserialize(NetBuffer buffer)
            {
                byte mask = buffer.ReadByte();
                if ((mask & 0x1) != 0)
                    SkinID = buffer.ReadString();
                if ((mask & 0x2) != 0)
                    UnlockState = (UnlockState)buffer.ReadInt32();
            }

            public event Action<object, string> PropertyChanged;

            protected void NotifyPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, propertyName);
            }
        }


        //引擎系统用到的消息结构
        public class SystemEventMessage
        {
            /// <summary>
            /// The event kind and a single string argument; any structure inside args is left to
            /// whoever reads it.
            /// </summary>
            public SystemEventType type;
            public string args;
        }

        /// <summary>
        /// Sent by SetPlatformInfo as one object through WriteObject; holds the device platform
        /// plus several identifier and version strings.
        /// </summary>
        public class PlatformInfo
        {
            //设备系统
            public DevicePlatform devicePlatform;
            //DataEye渠道号
            public string dataEyeID;
            //测试渠道标记
            public string channelID;
            public string clientVersionCode;
        }

        //替代程序向游戏服务器发起的请求结构
        #region Message Structure
        public class ServiceMailMessage
        {
            /// <summary>
            /// Payload of SendServiceMail: the message text and a contact string.
            /// </summary>
            public string content;
            public string contact;
        }

        public class FarmSellMessage
        {
            /// <summary>
            /// Maps a string key to an int; no request in this file sends it.
            /// </summary>
            public Dictionary<string, int> sellList;
        }

        /// <summary>
        /// 观看视频广告的返回结果
        /// </summary>
        public class ViewAdReplyMessage
        {
            public AdCategory Category;
            /// <summary>
            /// Starts as an empty list, so a reply with no entries still has a usable list rather
            /// than null unless it is replaced.
            /// </summary>
            public List<Reward> EntryList = new List<Reward>();
        }

        /// <summary>
        /// 领取奖励的返回结果
        /// </summary>
        public class RewardReplyMessage
        {
            /// <summary>
            /// Also starts empty rather than null.
            /// </summary>
            public List<Reward> Rewards = new List<Reward>();
        }
        #endregion

        //网络模块的协议引擎
        public class ServerNetworkServiceProxy : IServerNetworkService
        {
            /// <summary>
            /// Created once for the type; GetCurrentMethod in the static initializer belongs to
            /// this class, so DeclaringType names ServerNetworkServiceProxy.
            /// </summary>
            private readonly static ILogger logger = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            /// <summary>
            /// Set once by the constructor; every message is created from and sent through this one
            /// client.
            /// </summary>
            private NetClient client;
            /// <summary>
            /// Built from the same client and applied to every outgoing message in SendMessage.
            /// </summary>
            private MessageCodec messageEncoder;

            #region 发出请求的协议

            /// <summary>
            /// Like every request below, builds a fresh message, writes the request code as an
            /// unsigned 16-bit value first, appends the payload and sends it reliably and in order;
            /// the NetSendResult is dropped, so callers cannot see whether it was queued.
            /// </summary>
            public void CreateAccount(AccountArgs args)
            {
                var msg = CreateMessage();
                // The code must come before the payload, since it is the first thing in the
                // message body.
                msg.Write((UInt16)NetMsgCode.Create_Account);
                msg.WriteObject(args);
                // ReliableOrdered makes Lidgren resend lost packets and deliver messages in send
                // order, so a login sent after account creation arrives after it.
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// Same shape as CreateAccount, with the login code and the same AccountArgs type.
            /// </summary>
            public void Login(AccountArgs args)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Login);
                msg.WriteObject(args);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// Carries only the code; no payload follows.
            /// </summary>
            public void Logout()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Logout);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// Payload is ReconnectArgs, which adds a login token to the account fields.
            /// </summary>
            public void Reconnect(ReconnectArgs args)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Reconnect);
                msg.WriteObject(args);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void GetServerVersion()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Get_ServerVersion);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// Writes the name directly as a string after the code rather than wrapping it in an
            /// object.
            /// </summary>
            public void SetUsername(String username)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Set_Username);
                msg.Write(username);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void SetUserIcon(String icon)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Set_UserIcon);
                msg.Write(icon);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// The level follows the code as a 32-bit int.
            /// </summary>
            public void SetPlayerLevel(int level)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Set_PlayerLevel);
                msg.Write(level);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void SetDeviceToken(string deviceToken)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Set_DeviceToken);
                msg.Write(deviceToken);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// Sends the PlatformInfo object after the code.
            /// </summary>
            public void SetPlatformInfo(PlatformInfo info)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Set_PlatformInfo);
                msg.WriteObject(info);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// GetAccountData, GetGameStateData, GetMailboxData and GetSocialData all send a bare
            /// code with no payload.
            /// </summary>
            public void GetAccountData()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Get_AccountData);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void GetGameStateData()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Get_GameStateData);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void GetMailboxData()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Get_MailboxData);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void GetSocialData()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Get_SocialData);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// The mail ID follows the code as a 32-bit int; ClaimMailReward uses the same layout
            /// with its own code.
            /// </summary>
            public void ReadMail(int mailID)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Read_Mail);
                msg.Write(mailID);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void ClaimMailReward(int mailID)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Claim_MailReward);
                msg.Write(mailID);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// Both ladder requests are bare codes; this class has no receive path, so any result
            /// is handled elsewhere.
            /// </summary>
            public void StartLadderTournament()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Start_LadderTournament);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void GetLadderRank()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Get_LadderRank);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void GetNoticeboard()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Req_Noticeboard);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// The gift code is written as a plain string after the request code.
            /// </summary>
            public void RedeemGift(string code)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Redeem_Gift);
                msg.Write(code);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void SendServiceMail(ServiceMailMessage mail)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Send_ServiceMail);
                msg.WriteObject(mail);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }
            
            public void GetPopup()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Get_Popup);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void DownloadCloudDocument()
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Download_CloudDocument);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            /// <summary>
            /// Sends a whole CloudDocumentPackage; SyncCloudDocument below sends a
            /// CloudPatchPackage under a different code.
            /// </summary>
            public void UploadCloudDocument(CloudDocumentPackage package)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Upload_CloudDocument);
                msg.WriteObject(package);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }

            public void SyncCloudDocument(CloudPatchPackage args)
            {
                var msg = CreateMessage();
                msg.Write((UInt16)NetMsgCode.Sync_CloudDocument);
                msg.WriteObject(args);
                SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
            }
            
            #endregion

            /// <summary>
            /// The client is stored and also handed to a new MessageCodec, so both work against the
            /// same connection.
            /// </summary>
            public ServerNetworkServiceProxy(NetClient client)
            {
                this.client = client;
                this.messageEncoder = new MessageCodec(client);
            }

            /// <summary>
            /// Messages come from the client itself, the same one SendMessage later sends them
            /// through.
            /// </summary>
            public NetOutgoingMessage CreateMessage()
            {
                return client.CreateMessage();
            }

            /// <summary>
            /// Every request above funnels through here: the codec processes the finished message,
            /// then the client sends it with the chosen delivery method.
            /// </summary>
            public NetSendResult SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method)
            {
                // Runs only after the caller has written the code and payload, so the codec sees
                // the complete message.
                messageEncoder.EncodeMessage(msg);
                return client.SendMessage(msg, method);
            }
        }

        /// <summary>
        /// Payload of CreateAccount and Login: the login type plus device and account identifiers
        /// and the account password.
        /// </summary>
        public class AccountArgs
        {
            public LoginType loginType;
            public String deviceID;
            public String accountID;
            public String accountPassword;
        }

        /// <summary>
        /// Payload of Reconnect: the same fields as AccountArgs with a loginToken added.
        /// </summary>
        public class ReconnectArgs
        {
            public LoginType loginType;
            public String loginToken;

            public String deviceID;
            public String accountID;
            public String accountPassword;
        }

        public class LoginReplyMessage
        {
            /// <summary>
            /// A reply carrying a loginToken string, the same field name that ReconnectArgs sends.
            /// </summary>
            public string loginToken;
        }
}
