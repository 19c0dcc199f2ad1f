namespace Pritalor
{
	/// <summary>
	/// 盤面の定数
	/// </summary>
	class PuzzleScene
	{
		// 盤面
		public const int MSIZE = 8;					// 盤面の縦横のマス数
		public const int MAX_INIT_PARAM = 4;		// INITIAL_CUBEのパラメータ数
		public const int MAX_CUBE = 4;				// キューブ番号の最大値（1～4）

		// Sprite.SetFrameのモード
		public const int AXIS_X = 1;				// 最後のフレームで止まる
		public const int AXIS_Y = 2;				// 最初のフレームに戻る

		// キューブカラー
		public const int CUBE_COLOR_GRAY = 0;
		public const int CUBE_COLOR_BLACK = 1;

		// キューブタイプ
		public const int CUBE_TYPE_NORMAL = 0;
		public const int CUBE_TYPE_SKILL = 2;

		// 特別なキューブ番号
		public const int CUBE_BLANK_NUMBER = -2;	// 空き（未使用のキューブ）
		public const int CUBE_NEXT_NUMBER = -1;		// 回転中の移動先

		// プライオリティ（キューブ880、回転中900、マーカー940、キャラクター950）
		public const int PRIORITY_CUBE_EFFECT_2 = 910;
		public const int PRIORITY_CUBE_EFFECT_3 = 930;

		// 時間（秒）
		public const float TIME_INIT = 0.5f;					// 新しいキューブが現れる各段階
		public const float TIME_CUBE_ROT_CHANGE = 0.25f;		// 黒からグレーへ変わる回転
		public const float TIME_SPRITE_EXP = 0.04f;				// 破壊アニメ1コマ（0～5コマ）
		public const float TIME_SPRITE_EXP_VIBURATE = 0.05f;	// 破壊後の余韻1コマ（5～15コマ）

		// スキルキューブの明るさ
		public const float SCALE_CUBE_NV = 1.0f;				// 通常の明るさ
		public const float SCALE_CUBE_NV_CTR = 0.5f;			// 残り5秒の明滅の振れ幅
		public const float SPEED_SKILL_CUBE_SWING = 2.0f;		// 0.5秒あたりの明滅の回数
	}
}
