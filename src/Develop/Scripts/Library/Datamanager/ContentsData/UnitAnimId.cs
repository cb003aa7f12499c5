using UnityEngine;

public enum E_UNIT_SIDE
{
    PLAYER,
    ENEMY,

    MAX,
}
public enum E_UNIT_FORM
{
    FRONT,
    BACK,

    MAX,

    /// <summary>
    /// PREPARE comes after MAX, so loops that run up to MAX never reach it.
    /// </summary>
    PREPARE,           // 待機列
}

public enum E_UNIT_ANIM
{
    NONE = -1,
    WAIT,           //待機

    ATTACK_LONG,    //遠距離通常攻撃弦 => 弓攻撃 
    ATTACK_LONG_2,  //遠距離通常攻撃弦 => 弓攻撃
    ATTACK_LONG_3,  //遠距離通常攻撃弦 => 弓攻撃
    ATTACK_LONG_4,  //遠距離通常攻撃弦 => 弓攻撃
    ATTACK_SHORT,   //近距離通常攻撃弦 => 剣攻撃
    ATTACK_SHORT_2, //近距離通常攻撃弦 => 剣攻撃


    DEAD,       //やられアニメ


    MAX,
}
