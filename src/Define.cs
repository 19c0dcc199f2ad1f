namespace Pritalor
{
	/// <summary>
	/// ゲーム全体の定義
	/// </summary>
	public static class Define
	{
		/// <summary>
		/// Every sound the game plays, loaded once at start from data/sound/&lt;name&gt;.wav.
		/// </summary>
		public static string[] SeList = new string[] {
			// 効果音
			"SE_cursor",
			"SE_decide",
			"SE_cancel",
			"SE_cube_rot",
			"SE_cube_exp",
			"SE_cube_app",
			"SE_sweep_st",
			// ジングル
			"JG01_levelup",
			// ボイス
			"GM_voice02_A", "GM_voice03_A", "GM_voice04_A", "GM_voice05_A", "GM_voice06_A",
			"GM_voice07_A", "GM_voice08_A", "GM_voice09_A", "GM_voice10_A", "GM_voice11_A",
			"GM_voice14_A", "GM_voice15_A", "GM_voice16_A", "GM_voice20_B", "GM_voice21_B",
			"GM_voice22_B", "GM_voice23_C", "GM_voice24_B", "GM_voice25_C", "GM_voice26_C",
			"GM_voice27_C", "GM_voice28_C", "GM_voice39_A", "GM_voice40_A", "GM_voice44_B",
			"GM_voice45_B", "GM_voice48_C", "GM_voice49_C", "GM_voice50_C",
		};
	}
}
