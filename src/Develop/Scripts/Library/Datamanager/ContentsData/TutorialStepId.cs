using UnityEngine;

public enum E_TUTORIAL_STEP
{
    NONE = -1,
    NAME_INPUT,  //名前入力
    PARTY_SELECT,//初期メンバー選択

    //--- 戦闘のチュートリアル
    FIRST_BATTLE_00,// 戦闘前説明chara(全般)

    //--- フロアが開いたときのリリース通知
    FLOOR_OPEN_00,// 新しいフロアが解放

    //--- ガチャ
    GACYA_00,       // ガチャ 説明
    GACYA_01,       // ガチャ ガチャ回したらリリース

    //--- 初回戦闘直前
    SET_FORMATION_00,//編成説明 chara (戦闘前な)

    //--- 編成部局以下編成チュートリアル
    SET_FORMATION_01,// 編成説明
    SET_FORMATION_01_01,// 編成説明
    SET_FORMATION_01_02,
    SET_FORMATION_02,// 編成を変えたら終わり
    END,            //end update 最後にかならず来る 

   MAX
}
