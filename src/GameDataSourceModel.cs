/*
 * Holds the float tuning values for a play session, plus an inGamePlay flag, and exposes each
 * float by ModifyDataType through GetFloatParameter and SetFloatParameter. TestPropobilty reads a
 * value through that getter and treats it as a chance. CheckHasAbility and CheckHasAbilitySimple
 * read a value the same way, treat it as a use counter, and can write the decremented count back
 * through the setter. Clone returns a new shallow copy, while CopyClone overwrites this instance's
 * floats from another instance. Two private static helpers print C# source text to the console:
 * one builds an enum, the Get/Set switches and the CopyClone body from this type's float fields by
 * reflection, and the other builds an AudioName enum from audio file names in a folder.
 */
using System.Reflection;
using System.Text;
using Gravity.DataBinding;
using UnityEngine;

/// <summary>
/// 游戏期间生命周期的数据，用于游戏过程中的数值计算。
/// </summary>
[System.Serializable]
public class GameDataSourceModel : BindableObject
{
    // Shop数据，商店效果。
    // 这里进行分类标记，方便绑定相关isUnlock字段和curValue字段
    public bool inGamePlay;

    /// <summary>
    /// Private backing fields marked SerializeField are still serialized by Unity. Code writes go
    /// through the properties below and so through SetProperty, whereas the plain public floats
    /// further down are assigned directly.
    /// </summary>
    [UnityEngine.SerializeField]
    private float scoreScale;
    public float ScoreScale { get { return scoreScale; } set { SetProperty(ref scoreScale, value); } }//商品得分倍率 
    [UnityEngine.SerializeField]
    private float goldScale;
    public float GoldScale { get { return goldScale; } set { SetProperty(ref goldScale, value); } }//金币收益倍率

    //下方无需本地化的数值
    public float extraGameTime;               //额外增加多少秒游戏时间
    public float extraStartPointTime;         //多少秒内默认数字消除，越接近下落越高级
    public float beginRecycleCount;           //2为最初还未回收；1是回收过第一次；0为回收过两次
    public float protectTileBombTimes;        //炸弹道具可以炸掉被锁定的格子次数（显示着红色的数字格子）
    public float extraDownTimeScale;          //突破第几轮为降落时间加速2% （游戏帧数与游戏时间加快，非数值变化）
    public float extraTileBombTime;           //额外第几秒游戏要消除第几个格子使得炸弹生成几率为100%
    public float bombCreatePropobility;      //按一定几率生成炸弹
    public float almightyCreatePropobility;    //体力强化生成替换数
    public float accComboScore;               //20轮后最高加速 的让 使得商品得分比值20%
    public float accComboCoin;                //20轮后最高加速 的让 使得商品得分比值20%
    public float destroyTileScore;           //销毁一个格子得几分
    public float destroyTileCoin;             //收集一个格子得几块钱
    public float clickTileScore;            //点击数字格子消除的力度
    public float replaceCreateTime;            //可替换卡创建周期
    public float protectionCreateCount;        //护盾创建周期
    public float dangerScore;                 //可替换格子数小于x时，X秒内消除格子超过X个，加X分；
    public float goalZoneScoreScale;                //终点区域得分倍率 
    public float timeMoneyScale;           //金钱竞价变现比例 （例：1.5 为变现时额外收获150%收益）
    public float abilityScale;              //能力属性按比例值(原本0.2为20，希望有变化能体现出相对能力提升变化：例0.22)
    public float goodsPriceScale;              //所有商品涨价倍率（例：1.5x）
    public float skillReplaceCreatePropobility; //技能额外获得可替换生成 的概率
    public float skillProtectionCreatePropobility; //技能额外获得护盾生成 的概率 
    public float explosionProtectAlways;     //炸弹爆炸一定不会消除木桩块
    public float accScoreDuration;            //增加几轮加速商品得分
    public float accCoinDuration;          //增加几轮加速获得金币


    /// <summary>
    /// MemberwiseClone returns a new object with every field copied shallowly. The fields declared
    /// here are floats, a bool and an immutable string, so changing the copy's values leaves this
    /// instance untouched.
    /// </summary>
    public GameDataSourceModel Clone()
    {
        return this.MemberwiseClone() as GameDataSourceModel;
    }

    /// <summary>
    /// 根据参数，判定百分比
    /// </summary>
    /// <param name="type">参数类型，根据数值取的百分比值</param>
    /// <returns></returns>
    public bool TestPropobilty(ModifyDataType type)
    {
        // A parameter read as zero returns false without drawing a random number. This includes
        // None and any type GetFloatParameter does not map.
        if (MathUtility.Approximately(GetFloatParameter(type), 0))
            return false;

        // Random.Range(0f, 1f) draws from 0 to 1 inclusive, so the stored value acts as a chance:
        // 0.25 succeeds about one draw in four, a value above 1 always succeeds, and a negative
        // value never does.
        if (UnityEngine.Random.Range(0f, 1f) < GetFloatParameter(type))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 检查次数是否还有剩余或者无限，用于可用次数根据场次刷新
    /// </summary>
    /// <param name="type">数据类型</param>
    /// <param name="decreaseNumber">减去一次数</param>
    /// <returns></returns>
    public bool CheckHasAbilitySimple(ModifyDataType type, bool decreaseNumber)
    {
        // The stored value works as a use counter. Starting at 2 with decreaseNumber true,
        // successive calls return true (leaving 1), true (leaving 0), then false. A negative value
        // is never zero, so it keeps returning true while moving further from zero, which makes it
        // behave as unlimited.
        var val = GetFloatParameter(type);

        if (Mathf.Approximately(val, 0f))
            return false;
        else
        {
            // With decreaseNumber false the call only asks and leaves the count unchanged.
            if (decreaseNumber)
                SetFloatParameter(val - 1, type);
            return true;
        }
    }

    /// <summary>
    /// 检查次数是否还有剩余或者无限，用于可用次数不根据场次刷新
    /// </summary>
    /// <param name="type">数据类型</param>
    /// <param name="decreaseNumber">减去一次数</param>
    /// <returns></returns>
    public bool CheckHasAbility(ModifyDataType type, bool decreaseNumber)
    {
        // Same test and decrement as CheckHasAbilitySimple. Only reaching zero exactly stops it,
        // so a fractional count such as 0.5 steps to -0.5 and then never reports false.
        var val = GetFloatParameter(type);

        if (Mathf.Approximately(val, 0f))
            return false;
        else
        {
            // Writing back through SetFloatParameter sends the two scale types through their
            // properties, while every other type assigns its field directly.
            if (decreaseNumber)
                SetFloatParameter(val - 1, type);
            return true;
        }
    }

    /// <summary>
    /// 获取对应枚举下数据
    /// </summary>
    /// <param name="type">数据类型</param>
    /// <returns></returns>
    #region GameDataSource Getter and Setter
    public float GetFloatParameter(ModifyDataType type)
    {
        // Each ModifyDataType member maps to the field or property of the same name with a
        // lowercase first letter. None and any unmapped member fall to default and read as 0,
        // which the test methods treat as unavailable.
        switch (type)
        {
            case ModifyDataType.ScoreScale:
                return ScoreScale;

            case ModifyDataType.GoldScale:
                return GoldScale;

            case ModifyDataType.ExtraGameTime:
                return extraGameTime;

            case ModifyDataType.ExtraStartPointTime:
                return extraStartPointTime;

            case ModifyDataType.BeginRecycleCount:
                return beginRecycleCount;

            case ModifyDataType.ProtectTileBombTimes:
                return protectTileBombTimes;

            case ModifyDataType.ExtraDownTimeScale:
                return extraDownTimeScale;

            case ModifyDataType.ExtraTileBombTime:
                return extraTileBombTime;

            case ModifyDataType.BombCreatePropobility:
                return bombCreatePropobility;

            case ModifyDataType.AlmightyCreatePropobility:
                return almightyCreatePropobility;

            case ModifyDataType.AccComboScore:
                return accComboScore;

            case ModifyDataType.AccComboCoin:
                return accComboCoin;

            case ModifyDataType.DestroyTileScore:
                return destroyTileScore;

            case ModifyDataType.DestroyTileCoin:
                return destroyTileCoin;

            case ModifyDataType.ClickTileScore:
                return clickTileScore;

            case ModifyDataType.ReplaceCreateTime:
                return replaceCreateTime;

            case ModifyDataType.ProtectionCreateCount:
                return protectionCreateCount;

            case ModifyDataType.DangerScore:
                return dangerScore;

            case ModifyDataType.GoalZoneScoreScale:
                return goalZoneScoreScale;

            case ModifyDataType.TimeMoneyScale:
                return timeMoneyScale;

            case ModifyDataType.AbilityScale:
                return abilityScale;

            case ModifyDataType.GoodsPriceScale:
                return goodsPriceScale;

            case ModifyDataType.SkillReplaceCreatePropobility:
                return skillReplaceCreatePropobility;

            case ModifyDataType.SkillProtectionCreatePropobility:
                return skillProtectionCreatePropobility;

            case ModifyDataType.ExplosionProtectAlways:
                return explosionProtectAlways;

            case ModifyDataType.AccScoreDuration:
                return accScoreDuration;

            case ModifyDataType.AccCoinDuration:
                return accCoinDuration;

            default:
                return 0;
        }
    }

    /// <summary>
    /// 设置对应枚举下的数据
    /// </summary>
    /// <param name="value">更改的数值</param>
    /// <param name="type">数据类型</param>
    public void SetFloatParameter(float value, ModifyDataType type)
    {
        switch (type)
        {
            case ModifyDataType.ScoreScale:
                // ScoreScale and GoldScale are set through their properties so SetProperty
                // receives the change; every other case writes its field directly.
                ScoreScale = value;
                break;

            case ModifyDataType.GoldScale:
                GoldScale = value;
                break;

            case ModifyDataType.ExtraGameTime:
                extraGameTime = value;
                break;

            case ModifyDataType.ExtraStartPointTime:
                extraStartPointTime = value;
                break;

            case ModifyDataType.BeginRecycleCount:
                beginRecycleCount = value;
                break;

            case ModifyDataType.ProtectTileBombTimes:
                protectTileBombTimes = value;
                break;

            case ModifyDataType.ExtraDownTimeScale:
                extraDownTimeScale = value;
                break;

            case ModifyDataType.ExtraTileBombTime:
                extraTileBombTime = value;
                break;

            case ModifyDataType.BombCreatePropobility:
                bombCreatePropobility = value;
                break;

            case ModifyDataType.AlmightyCreatePropobility:
                almightyCreatePropobility = value;
                break;

            case ModifyDataType.AccComboScore:
                accComboScore = value;
                break;

            case ModifyDataType.AccComboCoin:
                accComboCoin = value;
                break;

            case ModifyDataType.DestroyTileScore:
                destroyTileScore = value;
                break;

            case ModifyDataType.DestroyTileCoin:
                destroyTileCoin = value;
                break;

            case ModifyDataType.ClickTileScore:
                clickTileScore = value;
                break;

            case ModifyDataType.ReplaceCreateTime:
                replaceCreateTime = value;
                break;

            case ModifyDataType.ProtectionCreateCount:
                protectionCreateCount = value;
                break;

            case ModifyDataType.DangerScore:
                dangerScore = value;
                break;

            case ModifyDataType.GoalZoneScoreScale:
                goalZoneScoreScale = value;
                break;

            case ModifyDataType.TimeMoneyScale:
                timeMoneyScale = value;
                break;

            case ModifyDataType.AbilityScale:
                abilityScale = value;
                break;

            case ModifyDataType.GoodsPriceScale:
                goodsPriceScale = value;
                break;

            case ModifyDataType.SkillReplaceCreatePropobility:
                skillReplaceCreatePropobility = value;
                break;

            case ModifyDataType.SkillProtectionCreatePropobility:
                skillProtectionCreatePropobility = value;
                break;

            case ModifyDataType.ExplosionProtectAlways:
                explosionProtectAlways = value;
                break;

            case ModifyDataType.AccScoreDuration:
                accScoreDuration = value;
                break;

            case ModifyDataType.AccCoinDuration:
                accCoinDuration = value;
                break;

            // Unmapped types, including None, are ignored without any error, so a write with the
            // wrong type is simply lost.
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Overwrites this instance's floats in place from target, so anything already holding a
    /// reference to this object sees the new values. inGamePlay and BindName are not copied, and a
    /// null target throws NullReferenceException. A new float field needs a line here, an enum
    /// member and Get/Set cases; otherwise this copy skips it, although Clone still copies it.
    /// </summary>
    public void CopyClone(GameDataSourceModel target)
    {
        // Assigning through the properties here routes both scale values through SetProperty.
        this.ScoreScale = target.ScoreScale;
        this.GoldScale = target.GoldScale;
        this.extraGameTime = target.extraGameTime;
        this.extraStartPointTime = target.extraStartPointTime;
        this.beginRecycleCount = target.beginRecycleCount;
        this.protectTileBombTimes = target.protectTileBombTimes;
        this.extraDownTimeScale = target.extraDownTimeScale;
        this.extraTileBombTime = target.extraTileBombTime;
        this.bombCreatePropobility = target.bombCreatePropobility;
        this.almightyCreatePropobility = target.almightyCreatePropobility;
        this.accComboScore = target.accComboScore;
        this.accComboCoin = target.accComboCoin;
        this.destroyTileScore = target.destroyTileScore;
        this.destroyTileCoin = target.destroyTileCoin;
        this.clickTileScore = target.clickTileScore;
        this.replaceCreateTime = target.replaceCreateTime;
        this.protectionCreateCount = target.protectionCreateCount;
        this.dangerScore = target.dangerScore;
        this.goalZoneScoreScale = target.goalZoneScoreScale;
        this.timeMoneyScale = target.timeMoneyScale;
        this.abilityScale = target.abilityScale;
        this.goodsPriceScale = target.goodsPriceScale;
        this.skillReplaceCreatePropobility = target.skillReplaceCreatePropobility;
        this.skillProtectionCreatePropobility = target.skillProtectionCreatePropobility;
        this.explosionProtectAlways = target.explosionProtectAlways;
        this.accScoreDuration = target.accScoreDuration;
        this.accCoinDuration = target.accCoinDuration;
    }

    /// <summary>
    /// Readonly instance field, so every instance carries the same name and Clone copies it along.
    /// </summary>
    public readonly string BindName = "GameDataSourceModel";

#pragma warning disable 114
    /// <summary>
    /// Uses reflection over this type's instance fields to print C# text for the ModifyDataType
    /// enum and for Get/Set switches and a CopyClone body of the same shape as those above.
    /// </summary>
    private static void OutputTypeField()
    {
        var type = typeof(GameDataSourceModel);
        var sb = new StringBuilder();
        // NonPublic is needed so the private backing fields scoreScale and goldScale are found
        // alongside the public floats.
        var fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        var i = 1;

        sb.AppendLine("[IgnoreEnumValidation]");
        sb.AppendLine("public enum ModifyDataType");
        sb.AppendLine("{");
        // None is emitted first, so it takes value 0, and each float field follows in the order
        // GetFields returns them.
        sb.AppendLine("\tNone,");
        foreach (var field in fields)
        {
            // Only float fields become members, so the bool inGamePlay and the string BindName are
            // left out.
            if (field.FieldType == typeof(float))
            {
                //特殊处理一下第一个字母大写
                string target = char.ToUpper(field.Name[0]) + field.Name.Substring(1);
                // Capitalising only the first character turns extraGameTime into ExtraGameTime,
                // the member name the switch cases reference.
                sb.AppendLine($"\t{target},");
                ++i;
            }
        }
        sb.AppendLine("}");
        sb.AppendLine();

        sb.AppendLine("\t#region GameDataSource Getter and Setter");
        sb.AppendLine("\tpublic float GetFloatParameter(ModifyDataType type)");
        sb.AppendLine("\t{");
        sb.AppendLine("\t\tswitch (type)");
        sb.AppendLine("\t\t{");
        foreach (var field in fields)
        {
            if (field.FieldType == typeof(float))
            {
                string target = char.ToUpper(field.Name[0]) + field.Name.Substring(1);

                // A private field is referenced by its capitalised name, that is its property:
                // scoreScale emits return ScoreScale, while the public extraGameTime emits return
                // extraGameTime.
                if (field.IsPrivate)
                {
                    sb.AppendLine($"\t\t\tcase ModifyDataType.{target}:\n\t\t\t\treturn {target};\n");
                }
                else
                {
                    sb.AppendLine($"\t\t\tcase ModifyDataType.{target}:\n\t\t\t\treturn {field.Name};\n");
                }
            }
        }
        sb.AppendLine("\t\t\tdefault:\n\t\t\t\treturn 0;\n");
        sb.AppendLine("\t\t}");
        sb.AppendLine("\t}");
        sb.AppendLine();

        sb.AppendLine("\tpublic void SetFloatParameter(float value, ModifyDataType type)");
        sb.AppendLine("\t{");
        sb.AppendLine("\t\tswitch (type)");
        sb.AppendLine("\t\t{");
        foreach (var field in fields)
        {
            if (field.FieldType == typeof(float))
            {
                string target = char.ToUpper(field.Name[0]) + field.Name.Substring(1);
                if (field.IsPrivate)
                {
                    // Setter cases likewise assign through the property for private fields,
                    // matching how SetFloatParameter writes ScoreScale and GoldScale.
                    sb.AppendLine($"\t\t\tcase ModifyDataType.{target}:\n{target} = value;\n\t\t\t\tbreak;\n");
                }
                else
                {
                    sb.AppendLine($"\t\t\tcase ModifyDataType.{target}:\n{field.Name} = value;\n\t\t\t\tbreak;\n");
                }
            }
        }
        sb.AppendLine("\t\t\tdefault:\n\t\t\t\tbreak;\n");
        sb.AppendLine("\t\t}");
        sb.AppendLine("\t}");
        sb.AppendLine("#endregion");
        sb.AppendLine();

        sb.AppendLine("\tpublic void CopyClone(GameDataSourceModel target)");
        sb.AppendLine("\t{");
        foreach (var field in fields)
        {
            if (field.FieldType == typeof(float))
            {
                string target = char.ToUpper(field.Name[0]) + field.Name.Substring(1);
                if (field.IsPrivate)
                {
                    // For a private field both sides use the property name, giving this.ScoreScale
                    // = target.ScoreScale as in CopyClone.
                    sb.AppendLine($"\t\tthis.{target} = target.{target};");
                }
                else
                {
                    sb.AppendLine($"\t\tthis.{field.Name} = target.{field.Name};");
                }
            }
        }
        sb.AppendLine("\t}");

        // The whole text is written in one System.Console.Write call; nothing is written to disk.
        System.Console.Write(sb.ToString());
    }

    /// <summary>
    /// 编辑器下导出音源枚举
    /// </summary>
    private static void OutputAudioEnum()
    {
        // This relative path is resolved against the process's current working directory, not
        // against this source file's folder.
        var p = "../../../Assets/Audio";
        var sb = new StringBuilder();

        sb.AppendLine("public enum AudioName");
        sb.AppendLine("{");
        OutputAudioEnum(sb, p);
        sb.AppendLine("}\r\n");
        System.Console.Write(sb.ToString());
    }

    /// <summary>
    /// 编辑器下导出音源枚举
    /// </summary>
    /// <param name="sb">写入的内容</param>
    /// <param name="path">文件夹路径</param>
    private static void OutputAudioEnum(StringBuilder sb, string path)
    {
        System.Collections.Generic.List<string> allFiles = new System.Collections.Generic.List<string>();
        // Files are gathered per pattern from the top directory only, mp3 first and then wav.
        // Subfolders are not searched, and a missing folder makes Directory.GetFiles throw
        // DirectoryNotFoundException.
        string[] types = { "*.mp3", "*.wav" };
        foreach (var type in types)
        {
            allFiles.AddRange(System.IO.Directory.GetFiles(path, type));
        }

        // All paths share the same folder prefix, so sorting the full paths orders the members by
        // file name using the default string comparison.
        allFiles.Sort();

        var count = allFiles.Count;
        for (var i = 0; i < count; i++)
        {
            // The file name without its extension becomes the member name as is, so a name present
            // as both .mp3 and .wav is emitted twice.
            var fileName = System.IO.Path.GetFileNameWithoutExtension(allFiles[i]);
            sb.AppendLine("\t" + fileName + ",");
        }
    }
#pragma warning restore 114
}
