//游戏内的枚举

public enum RoomMode { 单人, 匹配 }

/// <summary>
/// Values start at 1, so the 0 that CombatPanel.SingleGame stores matches no name.
/// </summary>
public enum GameMode { 竞技 = 1, 协作 = 2, 大乱斗 = 3 }

public enum NetworkingStatus { 联网, 单机 }

/// <summary>
/// 阵法，顺序对应GameControl.monsterPathSprite
/// </summary>
public enum GameFormation { 方阵, 犄角阵, 山型阵 }

public enum ModeDataCategory { 人数类别, 召唤类型 }

public enum NumberCategory { 单人模式, 双人模式 }

public enum CallCreateCategory { 元素创建, 精灵创建 }

public enum GlobRpcType { 同步阵法, 同步卷轴, 同步加成 }

public enum CreateMonsterState { 获取数据, 创建怪物, 创建完毕, 空闲状态 }

public enum AttackStrategy { 前排, 强敌, 随机 }

public enum DragDropType { 元素, 空地 }

/// <summary>
/// SettlementBoxS is indexed by these values and resized to four entries, so their order and count
/// must stay in step.
/// </summary>
public enum TreasureBoxType { 普通卷轴宝箱, 豪华卷轴宝箱, 普通精灵宝箱, 豪华精灵宝箱 }

public enum ShopPointType { 钻石, 金币, 精灵宝箱, 卷轴宝箱, 月卡, 奖章, 点券 }

public enum BackgroundMusicCategory { 开始界面, 游戏界面 }

public enum SoundEffectType { button }

public enum AdvertisingCategory { 战斗广告 }
