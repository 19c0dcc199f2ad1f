/*
 * Holds the state of one puzzle cube and plays its per-frame animations. SetCubeAction resets the
 * stage fields and takes overlay sprites from cubeData's pool into fixed effectSprite slots.
 * CubeAction is then called once per frame; it advances the current action's stages through
 * cubeStatus and cubeAnime and, when an animation ends, calls SetCubeAction(CUBE_ACTION_NORMAL),
 * which releases every overlay. GetCubeTexture picks the texture for a number, color and type.
 * cubeData and cubeSprite must be assigned before any method that draws, since the constructor
 * leaves them unset. INITIAL_CUBE and PUZZLE_RESULT are plain data holders for board setup and
 * results.
 */
using System.Xml.Serialization;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Pritalor
{
	/// <summary>
	/// キューブ基本情報
	/// </summary>
	class CubeInfo
	{
		/// <summary>
		/// Indices into effectSprite. Slots 0 and 1 hold the explosion sprites, slot 4 holds the
		/// overlay that fades in the new texture, and slots 5 to 8 hold the four flash sprites,
		/// addressed as EFFECT_SPR_FLASH+j. EFFECT_SPR_CHASE and EFFECT_SPR_CHANGE both name slot
		/// 4.
		/// </summary>
		private const int EFFECT_SPR_EXP = 0;
		private const int EFFECT_SPR_EXP_FLASH = 1;
		private const int EFFECT_SPR_EXP_BALL = 2;
		private const int EFFECT_SPR_EXP_BRIGHT = 3;
		private const int EFFECT_SPR_CHASE = 4;			// 通常への切り替え時のエフェクトのOP素材
		private const int EFFECT_SPR_CHANGE = 4;			// スキルエフェクトのOP素材
		private const int EFFECT_SPR_FLASH = 5;			// 発光エフェクトのOP素材
		private const int EFFECT_SPR_FLASH1 = 6;			// 変化させる際のエフェクト1のOP素材
		private const int EFFECT_SPR_FLASH2 = 7;			// 変化させる際のエフェクト2のOP素材
		private const int EFFECT_SPR_FLASH3 = 8;			// 変化させる際のエフェクト3のOP素材
		/// <summary>
		/// Size of effectSprite; the flash block 5 to 8 ends just below it.
		/// </summary>
		private const int EFFECT_SPR_NUM = 9;


		/// <summary>
		/// Stage index inside the current action's animation. Most SetCubeAction cases reset it to
		/// 0, and CubeAction increments it as each stage completes.
		/// </summary>
		private int cubeStatus;							// キューブ状態
		public CubeData cubeData;
		public int cubeNumber;							// キューブ番号
		public int cubeColor;							// キューブカラー
		public int cubeType;							// キューブタイプ
		public int cubeMark;							// 判定マークのフラグ：0～3まで（bit0:横 bit1:縦）
		public int cubeAction;							// アクション情報
		/// <summary>
		/// Counted down as a delay in the explosion's first stage and counted up in NEXT_SELECT,
		/// NEXT_SELECT_LOOP and INIT. SetCubeAction never resets it, so it starts from whatever
		/// value it already holds.
		/// </summary>
		public float cubeActionTimer;					// アクション状態用
		/// <summary>
		/// Usually the 0-to-1 progress of the current stage, clamped to exactly 1.0 so the equality
		/// tests can end the stage. In NEXT_SELECT it counts down in seconds, and in INIT stage 3
		/// it counts up in seconds.
		/// </summary>
		public float cubeAnime;							// アクションアニメ用カウンタ
		/// <summary>
		/// In INIT stage 3 this value becomes cubeNumber when the reveal ends.
		/// </summary>
		public int cubeCounter;							// アクションアニメ用カウンタ
		public float cubeRotTimer;						// 回転計算用カウンタ
		/// <summary>
		/// Seconds left in the skill state. ChangeCubeType sets it to 30. In the last 5 seconds
		/// CubeAction pulses the brightness, and at 0 it turns the cube back to the normal type.
		/// </summary>
		public float cubeTimer;							// ネガ解除までのタイマー
		public Sprite cubeSprite;						// キューブのスプライト
		/// <summary>
		/// A null slot is empty. Filled slots are released by UnSetStatus(STATUS_DISPLAY) and then
		/// set to null.
		/// </summary>
		private Sprite[] effectSprite;					// エフェクト用のスプライト

		#region カラー切り替えに伴う種別スプライトの切り替え

		/// <summary>
		/// Chooses the texture family by type (normal, 1 or skill), then the array by color (gray,
		/// black, 2 or 3), then indexes it by num. For example, type skill, color black and num 3
		/// give specialBlackTexture[3]. Any other type or color returns null.
		/// </summary>
		private TextureInfo GetCubeTexture(int num, int color = 0, int type = 0)
		{
			if (type == PuzzleScene.CUBE_TYPE_NORMAL) {
				if (color == PuzzleScene.CUBE_COLOR_GRAY) return cubeData.cubeTexture[num];
				else if (color == PuzzleScene.CUBE_COLOR_BLACK) return cubeData.cubeBlackTexture[num];
				else if (color == 2) return cubeData.cubeOraTexture[num];
				else if (color == 3) return cubeData.cubeRedTexture[num];
			} else if (type == 1) {
				if (color == PuzzleScene.CUBE_COLOR_GRAY) return cubeData.multiTexture[num];
				else if (color == PuzzleScene.CUBE_COLOR_BLACK) return cubeData.multiBlackTexture[num];
				else if (color == 2) return cubeData.multiOraTexture[num];
				else if (color == 3) return cubeData.multiRedTexture[num];
			} else if (type == PuzzleScene.CUBE_TYPE_SKILL) {
				if (color == PuzzleScene.CUBE_COLOR_GRAY) return cubeData.specialTexture[num];
				else if (color == PuzzleScene.CUBE_COLOR_BLACK) return cubeData.specialBlackTexture[num];
				else if (color == 2) return cubeData.specialOraTexture[num];
				else if (color == 3) return cubeData.specialRedTexture[num];
			}
			return null;
		}
		#endregion
		#region Constructor/Destructor

		/// <summary>
		/// Starts as a blank cube, so IsAvailCube is false and CubeAction does nothing until a real
		/// number is set. No sprite is touched here.
		/// </summary>
		public CubeInfo()
		{
			cubeNumber = PuzzleScene.CUBE_BLANK_NUMBER;
			cubeMark = 0;
			cubeColor = PuzzleScene.CUBE_COLOR_GRAY;
			cubeAction = CubeData.CUBE_ACTION_NORMAL;
			cubeTimer = 0.0f;
			// A new array already holds nulls. The loop makes every slot's empty state explicit.
			effectSprite = new Sprite[EFFECT_SPR_NUM];
			for (int i=0;i<EFFECT_SPR_NUM;i++) {
				effectSprite[i] = null;
			}
		}
		~CubeInfo()
		{
		}
		#endregion
		#region Method
		/// <summary>
		/// キューブ番号設定（無コマンド）
		/// </summary>
		/// <param name="num">番号</param>
		public void SetCubeNumber(int num)
		{
			// Zero, blank and next-marker numbers hide the cube and release all overlays. Any
			// other number reloads the texture for the current color and type and shows the sprite
			// from pattern 0. In both branches cubeNumber takes num.
			if ((num == 0) || (num == PuzzleScene.CUBE_BLANK_NUMBER) || (num == PuzzleScene.CUBE_NEXT_NUMBER)) {
				cubeSprite.UnSetStatus(Sprite.STATUS_CURRENT);
				for (int i=0;i<EFFECT_SPR_NUM;i++) {
					if (effectSprite[i] != null) {
						effectSprite[i].UnSetStatus(Sprite.STATUS_DISPLAY);
						effectSprite[i] = null;
					}
				}
				cubeNumber = num;
			} else {
				cubeSprite.SetTexture(GetCubeTexture(num, cubeColor, cubeType));
				cubeSprite.SetPattern(0);
				cubeSprite.SetStatus(Sprite.STATUS_CURRENT);
				cubeNumber = num;
			}
		}

		/// <summary>
		/// キューブ色設定（無コマンド）
		/// </summary>
		/// <param name="color">色:0～3</param>
		private void SetCubeColor(int color)
		{
			// Re-running SetCubeNumber with the same number makes the sprite pick up the new
			// color's texture at once, with no animation.
			cubeColor = color;
			SetCubeNumber(cubeNumber);
		}

		/// <summary>
		/// キューブ種類設定（無コマンド）
		/// </summary>
		/// <param name="type">種類:0～2</param>
		private void SetCubeType(int type)
		{
			// Same reapply step as SetCubeColor, here so the new type's texture is used.
			cubeType = type;
			SetCubeNumber(cubeNumber);
		}

		/// <summary>
		/// キューブ色設定＆種類設定（無コマンド）
		/// </summary>
		/// <param name="color">色:0～3</param>
		/// <param name="type">種類:0～2</param>
		private void SetCubeColorType(int color, int type)
		{
			cubeColor = color;
			cubeType = type;
			SetCubeNumber(cubeNumber);
		}
		/// <summary>
		/// キューブ番号＆色＆種類設定（無コマンド）
		/// </summary>
		/// <param name="num">番号:0～4</param>
		/// <param name="color">色:0～3</param>
		/// <param name="type">種類:0～2</param>
		private void SetCubeNumberColorType(int num, int color, int type=0)
		{
			// Color and type are stored first because SetCubeNumber reads them to choose the
			// texture for num.
			cubeColor = color;
			cubeType = type;
			SetCubeNumber(num);
		}
		/// <summary>
		/// Does nothing when the color is unchanged. Otherwise it stores the color and lets an
		/// animation swap the texture: a change to gray plays the four-flash BLACK_GY sequence, and
		/// any other color plays the NORMAL_GY crossfade.
		/// </summary>
		public void ChangeCubeColor(int col)
		{
			if (cubeColor == col) return;
			cubeColor = col;
			if (col == PuzzleScene.CUBE_COLOR_GRAY) {
				SetCubeAction(CubeData.CUBE_ACTION_BLACK_GY);
			} else {
				SetCubeAction(CubeData.CUBE_ACTION_NORMAL_GY);
			}
		}
		#region ラジカル系かそうでないか
		/// <summary>
		/// Does nothing when the type is unchanged. Becoming a skill cube starts the 30-second
		/// timer and the GY_BLACK sequence; any other type crossfades with NORMAL_GY. CubeAction
		/// also calls this with the normal type when cubeTimer expires.
		/// </summary>
		public void ChangeCubeType(int type)
		{
			if (cubeType == type) return;
			cubeType = type;
			if (type == PuzzleScene.CUBE_TYPE_SKILL) {
				cubeTimer = 30.0f;
				SetCubeAction(CubeData.CUBE_ACTION_GY_BLACK);
			} else {
				SetCubeAction(CubeData.CUBE_ACTION_NORMAL_GY);
			}
		}
		#endregion
		/// <summary>
		/// キューブのアクション制御
		/// </summary>
		/// <param name="action">アクション状態を指定する。</param>
		public void SetCubeAction(int action, bool retry = true)
		{
			// With retry true, the default, the action always restarts. With retry false it
			// restarts only when it differs from the current action. Each restart first releases
			// every overlay, so an interrupted animation leaves no sprites on screen.
			if (retry || (!retry && cubeAction != action)) {
				// スプライトリセット
				for (int i = 0; i<EFFECT_SPR_NUM; i++) {
					if (effectSprite[i] != null) {
						effectSprite[i].UnSetStatus(Sprite.STATUS_DISPLAY);
						effectSprite[i] = null;
					}
				}
				Sprite spr;
				int j;
				
				switch (action) {
				case CubeData.CUBE_ACTION_NORMAL:				// ノーマルアクション
					cubeStatus = 0;
					cubeCounter = 0;
					cubeAnime = 0.0f;
					break;
				case CubeData.CUBE_ACTION_NORMAL_GY:				// ノーマルグレーアクション
					// Builds a fully transparent overlay with the texture for the current number,
					// color and type at the cube's position. CubeAction fades it in and then
					// copies its texture to the cube.
					spr = cubeData.AssigenSprite();
					spr.SetTexture(GetCubeTexture(cubeNumber, cubeColor, cubeType));
					spr.SetCenter(0.5f,0.5f);
					spr.SetPosition(cubeSprite.GetPosition());
					spr.SetOffset(0.0f, 0.0f);
					spr.SetFrame(0.0f, PuzzleScene.AXIS_X);
					spr.SetColor(1.0f, 1.0f, 1.0f, 0.0f);
					spr.SetPriority(890);
					effectSprite[EFFECT_SPR_CHASE] = spr;
					cubeSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
					break;
				case CubeData.CUBE_ACTION_BLACK_GY:				// 真っ黒グレーアクション
					cubeAnime = 0.0f;
					cubeStatus = 0;
					cubeSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
					// Fills flash slots 5 to 8 from effectBlkChange[0..3]. They start transparent,
					// and only index 3 uses additive blending. A null from the pool leaves its
					// slot empty.
					for (j=0;j<4;j++) {
						spr = cubeData.AssigenSprite();
						if (spr == null) continue;
						spr.SetTexture(cubeData.effectBlkChange[j]);
						if (j == 3) spr.SetBlendFunc(Sprite.GL_SRC_ALPHA, Sprite.GL_ONE);
						spr.SetCenter(0.5f,0.5f);
						spr.SetPosition(cubeSprite.GetPosition());
						spr.SetOffset(0.0f, 0.0f);
						spr.SetFrame(0.0f, PuzzleScene.AXIS_X);
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.0f);
						spr.SetPriority(PuzzleScene.PRIORITY_CUBE_EFFECT_3);
						cubeSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
						effectSprite[EFFECT_SPR_FLASH+j] = spr;
					}
					break;
				case CubeData.CUBE_ACTION_GY_BLACK:				// グレー真っ黒アクション
					cubeAnime = 0.0f;
					cubeStatus = 0;
					// Like NORMAL_GY, but the new-texture overlay sits at priority 920. It is
					// followed by four flash sprites from effectSpChange, where indices 0 to 2 use
					// additive blending.
					spr = cubeData.AssigenSprite();
					spr.SetTexture(GetCubeTexture(cubeNumber, cubeColor, cubeType));
					spr.SetCenter(0.5f,0.5f);
					spr.SetPosition(cubeSprite.GetPosition());
					spr.SetOffset(0.0f, 0.0f);
					spr.SetFrame(0.0f, PuzzleScene.AXIS_X);
					spr.SetColor(1.0f, 1.0f, 1.0f, 0.0f);
					spr.SetPriority(920);
					effectSprite[EFFECT_SPR_CHASE] = spr;
					cubeSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
					for (j=0;j<4;j++) {
						spr = cubeData.AssigenSprite();
						if (spr == null) continue;
						spr.SetTexture(cubeData.effectSpChange[j]);
						if (j != 3) spr.SetBlendFunc(Sprite.GL_SRC_ALPHA, Sprite.GL_ONE);
						spr.SetCenter(0.5f,0.5f);
						spr.SetPosition(cubeSprite.GetPosition());
						spr.SetOffset(0.0f, 0.0f);
						spr.SetFrame(0.0f, PuzzleScene.AXIS_X);
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.0f);
						spr.SetPriority(PuzzleScene.PRIORITY_CUBE_EFFECT_3);
						cubeSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
						effectSprite[EFFECT_SPR_FLASH+j] = spr;
					}
					break;
				case CubeData.CUBE_ACTION_CHANGE:				// 前後アクション
					// Shows the current number from frame 0. CubeAction plays the sheet to its
					// last frame and then advances the number.
					cubeSprite.SetTexture(GetCubeTexture(cubeNumber, cubeColor, cubeType));
					cubeSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
					break;
				case CubeData.CUBE_ACTION_CHANGE_NEXT:				// 次アクション
					// The sprite keeps the current number's sheet while cubeNumber moves ahead at
					// once. For example, MAX_CUBE wraps to 1. When the sheet ends, CubeAction
					// loads the new number.
					cubeSprite.SetTexture(GetCubeTexture(cubeNumber, cubeColor, cubeType));
					cubeSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
					cubeNumber++;
					if (cubeNumber > PuzzleScene.MAX_CUBE) cubeNumber = 1;
					break;
				case CubeData.CUBE_ACTION_CHANGE_BACK:				// 前アクション
					// Steps the number back first, wrapping below 1 to MAX_CUBE. It loads that
					// number's sheet at its last frame so CubeAction can play it backward to frame
					// 0.
					cubeNumber--;
					if (cubeNumber < 1) cubeNumber = PuzzleScene.MAX_CUBE;
					cubeSprite.SetTexture(GetCubeTexture(cubeNumber, cubeColor, cubeType));
					cubeSprite.SetFrame(cubeSprite.GetMaxFrame(), PuzzleScene.AXIS_X);
					break;
				case CubeData.CUBE_ACTION_EXP:				// 破壊アクション
					// Prepares two hidden sprites: the explosion sheet at scale 1 and an additive
					// flash at scale 0.7. They appear once cubeActionTimer runs out in CubeAction.
					cubeStatus = 0;	// まずは本体を消すアニメ
					spr = cubeData.AssigenSprite();
					spr.SetTexture(cubeData.expTexture);
					spr.SetPosition(cubeSprite.GetPosition());
					spr.SetOffset(0.0f, 0.0f);
					spr.SetCenter(0.5f, 0.5f);
					spr.SetScale(1.0f, 1.0f);
					spr.SetFrame(0.0f, PuzzleScene.AXIS_X);
					spr.SetColor(1.0f, 1.0f, 1.0f, 1.0f);
					spr.SetPriority(PuzzleScene.PRIORITY_CUBE_EFFECT_3);
					spr.UnSetStatus(Sprite.STATUS_CURRENT);
					effectSprite[EFFECT_SPR_EXP] = spr;
					spr = cubeData.AssigenSprite();
					spr.SetTexture(cubeData.expFlashTexture);
					spr.SetPosition(cubeSprite.GetPosition());
					spr.SetOffset(0.0f, 0.0f);
					spr.SetCenter(0.5f, 0.5f);
					spr.SetScale(0.7f, 0.7f);
					spr.SetColor(1.0f, 1.0f, 1.0f, 1.0f);
					spr.SetPriority(PuzzleScene.PRIORITY_CUBE_EFFECT_3);
					spr.UnSetStatus(Sprite.STATUS_CURRENT);
					spr.SetBlendFunc(Sprite.GL_SRC_ALPHA, Sprite.GL_ONE);
					effectSprite[EFFECT_SPR_EXP_FLASH] = spr;
					break;
				case CubeData.CUBE_ACTION_NEXT_SELECT:				// 次キュー選択
					break;
				case CubeData.CUBE_ACTION_NEXT_SELECT_LOOP:				// 次キューループ
					break;
				case CubeData.CUBE_ACTION_INIT:				// 初期化
					// Makes the cube visible but fully transparent and black, so INIT in
					// CubeAction can fade in both alpha and brightness.
					cubeStatus = 0;	// まずは本体を消すアニメ
					cubeSprite.SetColor(0.0f, 0.0f, 0.0f, 0.0f);
					cubeSprite.SetStatus(Sprite.STATUS_CURRENT);
					break;
				}
				// Stored after setup. CubeAction's switch therefore runs the new action's stages
				// from the next call onward.
				cubeAction = action;
			}
		}

		/// <summary>
		/// Per-frame update for the current action, skipped for blank and next-marker cubes. Stage
		/// timing adds 1/GetFramePerSec(t) per call, so a stage lasts GetFramePerSec(t) calls.
		/// </summary>
		public void CubeAction()
		{
			if (IsAvailCube()) {
				Sprite spr;
				Vector4 col;
				float alpha;
				bool frameEnd;
				float step;
				int i;
				float bright, baseAlpha;
				switch (cubeAction) {
				case CubeData.CUBE_ACTION_NORMAL:				// ノーマルアクション
					break;
				case CubeData.CUBE_ACTION_NORMAL_GY:				// ノーマルグレーアクション
					spr = effectSprite[EFFECT_SPR_CHASE];
					col = spr.GetColor();
					alpha = col.A;
					// Fades the overlay in. Once alpha passes 1, the cube takes the overlay's
					// texture at full opacity, the overlay is released and the action returns to
					// normal.
					alpha += 1.0f / Environ.GetFramePerSec(0.25f);
					if (alpha > 1.0f) {
						alpha = 1.0f;
						cubeSprite.SetTexture(spr.TextureInfo);
						cubeSprite.SetColor(1.0f, 1.0f, 1.0f, 1.0f);
						spr.UnSetStatus(Sprite.STATUS_DISPLAY);
						effectSprite[EFFECT_SPR_CHASE] = null;
						SetCubeAction(CubeData.CUBE_ACTION_NORMAL);
					} else spr.SetColor(1.0f, 1.0f, 1.0f, alpha);
					break;
				case CubeData.CUBE_ACTION_BLACK_GY:				// 真っ黒グレーアクション
					// Stage 0 brings slot 6 up to 0.25 alpha and slot 8 up to 0.425. Stage 1
					// brings slots 5 and 7 to full while slot 8 eases down to 0.25. Stage 2 runs
					// slot 6's sheet and swaps the cube's texture. Stage 3 fades all four out and
					// releases them.
					if (cubeStatus == 0) {	// 少しずつ発光
						cubeAnime += 1.0f / Environ.GetFramePerSec(0.25f);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						spr = effectSprite[EFFECT_SPR_FLASH+1];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.25f*cubeAnime);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						spr = effectSprite[EFFECT_SPR_FLASH+3];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.425f*cubeAnime);
						spr.StepFrame(1, PuzzleScene.AXIS_Y);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						if (cubeAnime == 1.0f) {
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 1) {	// 最大まで発光
						cubeAnime += 1.0f / Environ.GetFramePerSec(0.25f);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						spr = effectSprite[EFFECT_SPR_FLASH+0];
						spr.SetColor(1.0f, 1.0f, 1.0f, 1.0f*cubeAnime);
						spr.StepFrame(1, PuzzleScene.AXIS_Y);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						spr = effectSprite[EFFECT_SPR_FLASH+1];
						spr.SetStatus(Sprite.STATUS_CURRENT);
						spr = effectSprite[EFFECT_SPR_FLASH+2];
						spr.SetColor(1.0f, 1.0f, 1.0f, 1.0f*cubeAnime);
						// Writes 1 minus the current frame each call. Since setup put the frame at
						// 0, slot 7 alternates between frames 0 and 1 and flickers.
						spr.SetFrame(1.0f - spr.GetFrame(), PuzzleScene.AXIS_X);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						spr = effectSprite[EFFECT_SPR_FLASH+3];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.425f - 0.175f*cubeAnime);
						spr.StepFrame(1, PuzzleScene.AXIS_Y);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						if (cubeAnime == 1.0f) {
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 2) {	// 回転と変化（キューブ絵変えるのは一度フレームが最大値で止まらない
						frameEnd = false;
						cubeAnime += 1.0f / Environ.GetFramePerSec(0.5f);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						spr = effectSprite[EFFECT_SPR_FLASH+0];
						spr.StepFrame(1, PuzzleScene.AXIS_Y);
						spr = effectSprite[EFFECT_SPR_FLASH+1];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.1f+0.9f*cubeAnime);
						// Spreads the whole sheet over TIME_CUBE_ROT_CHANGE. The end test below
						// needs the frame to land exactly on GetMaxFrame.
						step = spr.GetMaxFrame() / Environ.GetFramePerSec(PuzzleScene.TIME_CUBE_ROT_CHANGE);
						spr.StepFrame(step, PuzzleScene.AXIS_X);
						if (spr.GetFrame() == spr.GetMaxFrame()) frameEnd = true;
						spr = effectSprite[EFFECT_SPR_FLASH+2];
						spr.SetFrame(1.0f - spr.GetFrame(), PuzzleScene.AXIS_X);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						spr = effectSprite[EFFECT_SPR_FLASH+3];
						spr.StepFrame(1, PuzzleScene.AXIS_Y);
						if (frameEnd) {
							spr = effectSprite[EFFECT_SPR_FLASH+1];
							spr.SetPriority(PuzzleScene.PRIORITY_CUBE_EFFECT_2);
							spr = effectSprite[EFFECT_SPR_FLASH+2];
							spr.SetPriority(PuzzleScene.PRIORITY_CUBE_EFFECT_2);
							spr.SetFrame(spr.GetMaxFrame() - 1, PuzzleScene.AXIS_X);
							// The cube's real texture changes here, under the overlays, once their
							// priorities drop to PRIORITY_CUBE_EFFECT_2.
							cubeSprite.SetTexture(GetCubeTexture(cubeNumber, cubeColor, cubeType));
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 3) {
						cubeAnime += 1.0f / Environ.GetFramePerSec(PuzzleScene.TIME_CUBE_ROT_CHANGE);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						for (i=0;i<4;i++) {
							spr = effectSprite[EFFECT_SPR_FLASH+i];
							spr.SetColor(1.0f, 1.0f, 1.0f, 1.0f - 1.0f*cubeAnime);
						}
						if (cubeAnime == 1.0f) {
							for (i=0;i<4;i++) {
								spr = effectSprite[EFFECT_SPR_FLASH+i];
								spr.UnSetStatus(Sprite.STATUS_DISPLAY);
								effectSprite[EFFECT_SPR_FLASH+i] = null;
							}
							cubeAnime = 0.0f;
							cubeStatus++;
							// cubeStatus was just incremented, but SetCubeAction(NORMAL) sets it
							// back to 0 and releases all overlays.
							SetCubeAction(CubeData.CUBE_ACTION_NORMAL);
						}
					}
					break;
				case CubeData.CUBE_ACTION_GY_BLACK:				// グレー真っ黒アクション
					// Stages 0 to 3 build up the dark flash layers. Stage 3 swaps slots 5 and 8 to
					// effectSpChange[4] and [5]. Stages 4 and 5 fade the new-texture overlay in to
					// 0.75 and then to 1 while the flash layers fade out.
					if (cubeStatus == 0) {	// 少しずつ黒化
						cubeAnime += 1.0f / Environ.GetFramePerSec(0.2f);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						spr = effectSprite[EFFECT_SPR_FLASH+0];
						spr.SetColor(1.0f, 1.0f, 1.0f, 1.0f*cubeAnime);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						if (cubeAnime == 1.0f) {
							spr.SetFrame(1, PuzzleScene.AXIS_X);
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 1) {	// グラデ
						cubeAnime += 1.0f / Environ.GetFramePerSec(0.3f);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						spr = effectSprite[EFFECT_SPR_FLASH+1];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.25f*cubeAnime);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						if (cubeAnime == 0.5f) {
							spr = effectSprite[EFFECT_SPR_FLASH+0];
							spr.SetFrame(1, PuzzleScene.AXIS_X);
						}
						if (cubeAnime == 1.0f) {
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 2) {
						cubeAnime += 1.0f / Environ.GetFramePerSec(0.2f);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						spr = effectSprite[EFFECT_SPR_FLASH+1];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.25f + 0.125f*cubeAnime);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						spr = effectSprite[EFFECT_SPR_FLASH+2];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.2f*cubeAnime);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						if (cubeAnime == 1.0f) {
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 3) {
						cubeAnime += 1.0f / Environ.GetFramePerSec(0.125f);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						spr = effectSprite[EFFECT_SPR_FLASH+1];
						spr.SetFrame(1, PuzzleScene.AXIS_X);
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.5f);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						spr = effectSprite[EFFECT_SPR_FLASH+3];
						spr.SetColor(1.0f, 1.0f, 1.0f, 1.0f - 0.5f*cubeAnime);
						spr.SetStatus(Sprite.STATUS_CURRENT);
						if (cubeAnime == 1.0f) {
							spr = effectSprite[EFFECT_SPR_FLASH+0];
							spr.SetTexture(cubeData.effectSpChange[4]);
							spr.SetColor(1.0f, 1.0f, 1.0f, 1.0f);
							spr.SetFrame(0.0f, PuzzleScene.AXIS_X);
							spr = effectSprite[EFFECT_SPR_FLASH+1];
							spr.SetFrame(0.0f, PuzzleScene.AXIS_X);
							spr = effectSprite[EFFECT_SPR_FLASH+3];
							spr.SetTexture(cubeData.effectSpChange[5]);
							// Slot 8 switches from additive to normal alpha blending to go with
							// its new texture.
							spr.SetBlendFunc(Sprite.GL_SRC_ALPHA, Sprite.GL_ONE_MINUS_SRC_ALPHA);
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 4) {
						cubeAnime += 1.0f / Environ.GetFramePerSec(0.25f);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						spr = effectSprite[EFFECT_SPR_CHASE];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.75f*cubeAnime);
						spr = effectSprite[EFFECT_SPR_FLASH+0];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.5f - 0.25f*cubeAnime);
						if (cubeAnime > 0.5f) {
							spr.SetFrame(1, PuzzleScene.AXIS_X);
						}
						spr = effectSprite[EFFECT_SPR_FLASH+1];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.5f - 0.2f*cubeAnime);
						spr = effectSprite[EFFECT_SPR_FLASH+2];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.2f - 0.1f*cubeAnime);
						spr = effectSprite[EFFECT_SPR_FLASH+3];
						spr.SetColor(1.0f, 1.0f, 1.0f, 1.0f - 1.0f*cubeAnime);
						if (cubeAnime == 1.0f) {
							spr = effectSprite[EFFECT_SPR_FLASH+0];
							spr.SetColor(1.0f, 1.0f, 1.0f, 0.25f);
							spr = effectSprite[EFFECT_SPR_FLASH+1];
							spr.SetColor(1.0f, 1.0f, 1.0f, 0.3f);
							spr.SetFrame(2, PuzzleScene.AXIS_X);
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 5) {
						cubeAnime += 1.0f / Environ.GetFramePerSec(0.25f);
						if (cubeAnime > 1.0f) cubeAnime = 1.0f;
						spr = effectSprite[EFFECT_SPR_CHASE];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.75f+0.25f*cubeAnime);
						spr = effectSprite[EFFECT_SPR_FLASH+0];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.25f - 0.25f*cubeAnime);
						spr = effectSprite[EFFECT_SPR_FLASH+1];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.3f - 0.3f*cubeAnime);
						spr = effectSprite[EFFECT_SPR_FLASH+2];
						spr.SetColor(1.0f, 1.0f, 1.0f, 0.1f - 0.1f*cubeAnime);
						if (cubeAnime == 1.0f) {
							for (i=0;i<4;i++) {
								spr = effectSprite[EFFECT_SPR_FLASH+i];
								spr.UnSetStatus(Sprite.STATUS_DISPLAY);
								effectSprite[EFFECT_SPR_FLASH+i] = null;
							}
							spr = effectSprite[EFFECT_SPR_CHASE];
							spr.UnSetStatus(Sprite.STATUS_DISPLAY);
							effectSprite[EFFECT_SPR_CHASE] = null;
							// Once the overlay is opaque and released, the cube itself takes the
							// texture for its current number, color and type.
							cubeSprite.SetTexture(GetCubeTexture(cubeNumber, cubeColor, cubeType));
							cubeAnime = 0.0f;
							cubeStatus++;
							SetCubeAction(CubeData.CUBE_ACTION_NORMAL);
						}
					}
					break;
				case CubeData.CUBE_ACTION_CHANGE:				// 前後アクション
					// Plays the full sheet over 0.75 seconds. At the end, skill cubes keep their
					// number and other cubes advance by one with wraparound; for example, MAX_CUBE
					// becomes 1.
					step = cubeSprite.GetMaxFrame() / Environ.GetFramePerSec(0.75f);
					cubeSprite.StepFrame(step, PuzzleScene.AXIS_X);
					if (cubeSprite.GetFrame() == cubeSprite.GetMaxFrame())	{
						if (cubeType == PuzzleScene.CUBE_TYPE_SKILL)	{
							SetCubeNumber(cubeNumber);
						} else	{
							cubeNumber++;
							if (cubeNumber > PuzzleScene.MAX_CUBE) cubeNumber = 1;
							SetCubeNumber(cubeNumber);
						}
						SetCubeAction(CubeData.CUBE_ACTION_NORMAL);
					}
					break;
				case CubeData.CUBE_ACTION_CHANGE_NEXT:				// 次アクション
					step = cubeSprite.GetMaxFrame() / Environ.GetFramePerSec(0.3f);
					cubeSprite.StepFrame(step, PuzzleScene.AXIS_X);
					if (cubeSprite.GetFrame() == cubeSprite.GetMaxFrame())	{
						// cubeNumber was already advanced in SetCubeAction, so this loads the new
						// number's texture.
						SetCubeNumber(cubeNumber);
						SetCubeAction(CubeData.CUBE_ACTION_NORMAL);
					}
					break;
				case CubeData.CUBE_ACTION_CHANGE_BACK:				// 前アクション
					step = cubeSprite.GetMaxFrame() / Environ.GetFramePerSec(0.3f);
					// A negative step plays the sheet backward. The <= 0 test ends it even if the
					// step overshoots below 0.
					cubeSprite.StepFrame(-step, PuzzleScene.AXIS_X);
					if (cubeSprite.GetFrame() <= 0.0f)	{
						SetCubeNumber(cubeNumber);
						SetCubeAction(CubeData.CUBE_ACTION_NORMAL);
					}
					break;
				case CubeData.CUBE_ACTION_EXP:				// 破壊アクション
					if (cubeStatus == 0) {	// まずは本体を消すアニメ
						// Waits out cubeActionTimer, then shows the explosion and flash and
						// launches the player character's energy ball from the flash position.
						cubeActionTimer -= Environ.GetSecPerFrame(1);
						if (cubeActionTimer <= 0.0f) {
							spr = effectSprite[EFFECT_SPR_EXP];
							spr.SetStatus(Sprite.STATUS_CURRENT);
							spr = effectSprite[EFFECT_SPR_EXP_FLASH];
							spr.SetStatus(Sprite.STATUS_CURRENT);
							cubeData.pritalorPlayer.GetCharacter().SetEnergyBall(spr.GetPosition());
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 1) {	// 飛ばす
						spr = effectSprite[EFFECT_SPR_EXP];
						step = 1.0f / Environ.GetFramePerSec(PuzzleScene.TIME_SPRITE_EXP);
						spr.StepFrame(step, PuzzleScene.AXIS_X);
						// From frame 5 of the explosion sheet, the cube itself is hidden and its
						// number set to 0.
						if (spr.GetFrame() >= 5.0f) {
							cubeNumber = 0;
							cubeSprite.UnSetStatus(Sprite.STATUS_CURRENT);
							cubeStatus++;
						}
						spr = effectSprite[EFFECT_SPR_EXP_FLASH];
						// Here alpha holds a scale, not an alpha. The flash grows by 1.0 over
						// GetFramePerSec(0.4f) calls, starting from 0.7.
						alpha = spr.GetScale().X + 1.0f / Environ.GetFramePerSec(0.4f);
						spr.SetScale(alpha, alpha);
					} else if (cubeStatus == 2) {	// フラッシュを消す
						spr = effectSprite[EFFECT_SPR_EXP_FLASH];
						spr.SetStatus(Sprite.STATUS_CURRENT);
						alpha = spr.GetColor().A;
						// Fades the flash out. At 0 it is hidden but stays in its slot until the
						// action ends.
						alpha -= 1.0f / Environ.GetFramePerSec(0.25f);
						if (alpha < 0.0f) {
							alpha = 0.0f;
							spr.UnSetStatus(Sprite.STATUS_CURRENT);
						}
						spr.SetColor(new Vector4(1.0f, 1.0f, 1.0f, alpha));
						spr = effectSprite[EFFECT_SPR_EXP];
						step = 1.0f / Environ.GetFramePerSec(PuzzleScene.TIME_SPRITE_EXP_VIBURATE);
						spr.StepFrame(step, PuzzleScene.AXIS_X);
						// SetCubeAction(NORMAL) empties every slot first. The local spr still
						// points at the explosion sprite and is hidden again after that.
						if (spr.GetFrame() >= 15.0f) {
							SetCubeAction(CubeData.CUBE_ACTION_NORMAL);
							spr.UnSetStatus(Sprite.STATUS_DISPLAY);
						}
					}
					break;
				case CubeData.CUBE_ACTION_NEXT_SELECT:				// 次キュー選択
					// cubeAnime counts down from whatever value it holds. Once it goes negative
					// the cube moves to NEXT_SELECT_LOOP, while cubeActionTimer keeps accumulating
					// in both states.
					cubeAnime -= Environ.GetSecPerFrame(1);
					cubeActionTimer += Environ.GetSecPerFrame(1);
					if (cubeAnime < 0.0f) {
						SetCubeAction(CubeData.CUBE_ACTION_NEXT_SELECT_LOOP);
					}
					break;
				case CubeData.CUBE_ACTION_NEXT_SELECT_LOOP:				// 次キューループ
					cubeActionTimer += Environ.GetSecPerFrame(1);
					break;
				case CubeData.CUBE_ACTION_INIT:				// 初期化
					cubeActionTimer += Environ.GetSecPerFrame(1);
					// The red channel serves as brightness for all three color channels. Stage 0
					// raises alpha to 0.85 and brightness to 0.5 over TIME_INIT. Stage 1 waits
					// until cubeActionTimer reaches 5 seconds. Stage 2 raises both to 1. Stage 3
					// waits 0.5 seconds.
					alpha = cubeSprite.GetColor().A;
					bright = cubeSprite.GetColor().R;
					if (cubeStatus == 0) {	// 消える
						alpha += 0.85f / Environ.GetFramePerSec(PuzzleScene.TIME_INIT);
						bright += 0.5f / Environ.GetFramePerSec(PuzzleScene.TIME_INIT);
						if (alpha > 0.85f) {
							alpha = 0.85f;
							bright = 0.5f;
							cubeStatus++;
						}
					} else if (cubeStatus == 1) {
						if (cubeActionTimer >= 5.0f) {
							cubeStatus++;
						}
					} else if (cubeStatus == 2) {	// 表示
						alpha += 0.15f / Environ.GetFramePerSec(PuzzleScene.TIME_INIT);
						bright += 0.5f / Environ.GetFramePerSec(PuzzleScene.TIME_INIT);
						if (alpha > 1.0f) {
							alpha = 1.0f;
							bright = 1.0f;
							cubeAnime = 0.0f;
							cubeStatus++;
						}
					} else if (cubeStatus == 3) {
						cubeAnime += Environ.GetSecPerFrame(1);
						if (cubeAnime >= 0.5f)	{
							// The revealed number comes from cubeCounter. It is assigned directly,
							// without SetCubeNumber, so the sprite's texture is not reloaded here.
							cubeNumber = cubeCounter;
							SetCubeAction(CubeData.CUBE_ACTION_NORMAL);
						}
					}
					cubeSprite.SetColor(bright, bright, bright, alpha);
					break;
				}
				// Keeps slots 4 to 8 following the cube's position and offset. The explosion slots
				// 0 and 1 keep the position set in SetCubeAction.
				for (i=EFFECT_SPR_CHASE;i<EFFECT_SPR_NUM;i++) {
					spr = effectSprite[i];
					if (spr != null) {
						spr.SetPosition(cubeSprite.GetPosition());
						spr.SetOffset(cubeSprite.GetOffset());
					}
				}
				// Runs after the action switch, so it overrides any brightness set above while
				// keeping alpha. Only black or gray skill cubes count the timer down; other colors
				// hold SCALE_CUBE_NV brightness.
				if ((cubeType == PuzzleScene.CUBE_TYPE_SKILL) && (cubeTimer > 0.0f)) {
					bright = cubeSprite.GetColor().R;
					baseAlpha = cubeSprite.GetColor().A;
					if ((cubeColor == PuzzleScene.CUBE_COLOR_BLACK)||(cubeColor == PuzzleScene.CUBE_COLOR_GRAY)) {
						cubeTimer -= Environ.GetSecPerFrame(1);
						if (cubeTimer <= 5.0f) {
							// In the last 5 seconds brightness follows a sine of the time within
							// each 0.5-second window, capped at SCALE_CUBE_NV. For example,
							// cubeTimer 4.8 gives 0.3 × 2 × 3.14 × SPEED_SKILL_CUBE_SWING.
							float swing = (cubeTimer%0.5f)
							*2.0f * 3.14f * PuzzleScene.SPEED_SKILL_CUBE_SWING;
							bright = PuzzleScene.SCALE_CUBE_NV + PuzzleScene.SCALE_CUBE_NV_CTR
								* FMath.Sin(swing) ; 
							if (bright > PuzzleScene.SCALE_CUBE_NV) bright = PuzzleScene.SCALE_CUBE_NV;
						}
						if (cubeTimer <= 0) {
							cubeTimer = 0.0f;
							// Expiry reverts the type, which starts a NORMAL_GY crossfade to the
							// normal texture.
							ChangeCubeType(PuzzleScene.CUBE_TYPE_NORMAL);
						}
					} else {
						bright = PuzzleScene.SCALE_CUBE_NV;
					}
					cubeSprite.SetColor(bright, bright, bright, baseAlpha);
				}
			}	// 有効なキューブのみ
		}
		#endregion

		/// <summary>
		/// Only the blank and next-marker numbers are excluded, so a cube set to 0 still counts as
		/// available.
		/// </summary>
		public bool IsAvailCube()
		{
			return (cubeNumber != PuzzleScene.CUBE_BLANK_NUMBER)&& 	// 空のキューブ以外
				(cubeNumber != PuzzleScene.CUBE_NEXT_NUMBER);		// 次のキューブ以外
		}
	}
	#region ゲームシーンの情報

	#region 最初の盤面状態
	/// <summary>
	/// Starting board of MSIZE by MSIZE cells plus MAX_INIT_PARAM extra values.
	/// </summary>
	public class INITIAL_CUBE
	{
		public int[,] field;
		public int[] param;

		public INITIAL_CUBE()
		{
			field = new int[PuzzleScene.MSIZE, PuzzleScene.MSIZE];
			param = new int[PuzzleScene.MAX_INIT_PARAM];
		}
		/// <summary>
		/// Keeps references to the caller's arrays, so later changes to either array show through
		/// both.
		/// </summary>
		public INITIAL_CUBE(int[,] f, int[] p)
		{
			field = f;
			param = p;
		}
	};
	#endregion

	#region パズル終わり時の情報保存

	/// <summary>
	/// プレイ評価などを保存するクラス
	/// </summary>
	public class PUZZLE_RESULT
	{
		public int rank;	// 表彰ランク
		public int best;	// 最高記録

	}
	#endregion

	#endregion
}
