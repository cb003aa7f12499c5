using UnityEngine;

public enum E_BGM_ID
{
    MENU,   //メニュー/台詞    ZENHAN部分はZAKO4と一緒
    NORMAL_BATTLE_ZENHAN,   //ザコ前半 => おたからの海 0'19していしてスタート
    NORMAL_BATTLE_ZENHAN_INTRO_ONLY,
    NORMAL_BATTLE_KOUHAN,   //ザコ後半 => おたからの海 0'19してから再生
    NORMAL_BATTLE_KOUHAN_INTRO_ONLY,

    MATTING_BATTLE,         //ボス待機中と戦闘
    WIN_JINGLE,
    LOSE_JINGLE,
    ALL_CLEAR_JINGLE,  //終わりマーク



    MAX
}
