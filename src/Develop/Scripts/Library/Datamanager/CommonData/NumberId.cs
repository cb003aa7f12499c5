/*
 * Names seven number IDs, CMN_NO_00 to CMN_NO_06; MAX comes last and equals 7.
 */
using UnityEngine;

public enum E_NUMBER
{
    CMN_NO_00,         
    CMN_NO_01,
    CMN_NO_02,
    CMN_NO_03,
    CMN_NO_04,
    CMN_NO_05,
    CMN_NO_06,


    MAX
}
