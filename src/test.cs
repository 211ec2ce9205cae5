/*
 * Holds a single public static string and no behaviour.
 */
using ChartboostSDK;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class test
{
	public static string testString = "test";
}
