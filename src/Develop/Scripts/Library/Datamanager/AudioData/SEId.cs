/*
 * Names the sound effect IDs; MAX comes last, so it equals 17, the number of effects.
 */
using UnityEngine;

public enum E_SE_ID
{
    OK,
    CANCEL,
    WALK,
    SOWRD01,
    SOWRD02,
    CRITICAL,
    DAMAGE,
    ARROW,
    MAGIC,
    BOOST,
    WEAK,
    SKILL,
    ERROR,
    DEATH,

    TREASURE_01,
    TREASURE_02,
    TREASURE_03,

    MAX
}
