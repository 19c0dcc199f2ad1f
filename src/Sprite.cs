using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace Pritalor
{
	/// <summary>
	/// Wraps a SpriteTile with cached transform, colour and animation state; each setter stores the
	/// value and pushes it to the engine node.
	/// </summary>
	public class Sprite : SpriteTile
	{
		// ステータスフラグ
		public const uint ACTIVE =		0x00000001;	// 表示、行動ON
		/// <summary>
		/// Setting VISIBLE puts a sprite in the scene; it leaves as soon as ACTIVE and VISIBLE are no
		/// longer both set.
		/// </summary>
		public const uint VISIBLE =	0x00000002;	// 描画ON
		// 使い方ごとの名前
		public const uint STATUS_CURRENT =	VISIBLE;			// 持ち主のまま表示/非表示
		public const uint STATUS_USE =		ACTIVE;				// プールから使用中
		public const uint STATUS_DISP =		ACTIVE | VISIBLE;	// 使用中で表示、クリアで解放
		public const uint STATUS_DISPLAY =	ACTIVE | VISIBLE;	// 同上

		// アニメ種別
		public const int ANIME_STOP =	0;
		public const int ANIME_ONCE =		1;
		public const int ANIME_LOOP =		2;

		/// <summary>
		/// スプライトのステータス更新
		/// </summary>
		/// <param name="status">更新するステータス</param>
		public void SetStatus(uint status = 0xffffffff)
		{
			// Adding the VISIBLE bit attaches the sprite at spritePriority the first time;
			// spriteSetPriority of -1 marks it as not yet attached, and a sprite with no priority
			// yet stays out of the scene until SetPriority gives it one.
			spriteStatus |= status;
			if ((status & VISIBLE) == VISIBLE && spriteSetPriority == -1 && spritePriority != -1) {
				Graphics.Scene.AddChild(this, spritePriority);
				spriteSetPriority = spritePriority;
			}
		}
		/// <summary>
		/// スプライトのステータスクリア
		/// </summary>
		/// <param name="status">クリアするステータス</param>
		public void UnSetStatus(uint status = 0xffffffff)
		{
			spriteStatus &= ~status;
			// Detaches as soon as ACTIVE and VISIBLE are no longer both set, and resets
			// spriteSetPriority to -1 so a later SetStatus can add it again.
			if ((spriteStatus & (ACTIVE | VISIBLE)) != (ACTIVE | VISIBLE) && spriteSetPriority != -1) {
				Graphics.Scene.RemoveChild(this, false);
				spriteSetPriority = -1;
			}
		}
		/// <summary>
		/// スプライトのステータス取得
		/// </summary>
		/// <param name="mask">取得するステータスビットマスク</param>
		/// <returns>スプライトのステータス</returns>
		public uint GetStatus(uint mask = 0xffffffff)
		{
			return spriteStatus & mask;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="layer">スプライトの属するスプライト管理クラス</param>
		public Sprite(SpriteLayer layer)
		{
			spriteLayer = layer;

			spriteStatus = 0;
			spritePos.X = 0;
			spritePos.Y = 0;
			spriteOffset.X = 0;
			spriteOffset.Y = 0;
			// Scale starts at one, as the node's own scale does.
			spriteScale.X = 1;
			spriteScale.Y = 1;
			spriteRot = 0;
			spriteColor.R = 1;
			spriteColor.G = 1;
			spriteColor.B = 1;
			spriteColor.A = 1;
			spriteCenter.X = 0;
			spriteCenter.Y = 0;
			// A priority of -1 means no draw order has been chosen yet; SetStatus(VISIBLE) then
			// leaves the sprite out of the scene.
			spritePriority = -1;
			spriteSetPriority = -1;
			spriteProc = null;
			spriteAnimeProc = null;
			
			// SpriteProc runs every frame from construction until Dispose and drives both the
			// animation and the user scheduler.
			Schedule(SpriteProc);

			animeFrame = 0;

			// Defaults to standard alpha blending so the texture's alpha channel takes effect
			// without further setup.
			SetBlendFunc(BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~Sprite()
		{
		}

		/// <summary>
		/// 廃棄
		/// </summary>
		public void Dispose()
		{
			// Only stops the scheduler; removing the node from the scene is left to
			// SpriteLayer.DeleteSprite.
			UnscheduleAll();
		}

		/// <summary>
		/// 名前付け
		/// </summary>
		/// <param name="name">スプライトの名前</param>
		public void SetName(string name)
		{
			spriteName = name;
		}
		
		/// <summary>
		/// 名前取得
		/// </summary>
		/// <returns>スプライトの名前</returns>
		public string GetName()
		{
			return spriteName;
		}

		/// <summary>
		/// テクスチャ設定
		/// </summary>
		/// <param name="filename">スプライトのテクスチャファイル名</param>
		public void SetTexture(string filename)
		{
			TextureInfo tex = spriteLayer.SearchTexture(filename);
			TextureInfo = tex;
			// The quad size equals one tile in pixels, using integer division: a 256x128 texture
			// split 4x2 gives a quad of 64x64.
			Quad.S = new Vector2(tex.Texture.Width / tex.NumTiles.X, tex.Texture.Height / tex.NumTiles.Y);
			// Reapplies the stored pattern so a pattern set before any texture existed maps onto
			// the new tile grid.
			SetPattern(spritePattern);
		}

		/// <summary>
		/// テクスチャ設定
		/// </summary>
		/// <param name="texture">スプライトのテクスチャ</param>
		public void SetTexture(TextureInfo texture)
		{
			TextureInfo = texture;
			Quad.S = new Vector2(texture.Texture.Width / texture.NumTiles.X, texture.Texture.Height / texture.NumTiles.Y);
			SetPattern(spritePattern);
		}

		/// <summary>
		/// テクスチャ取得
		/// </summary>
		/// <returns>スプライトのテクスチャ</returns>
		public TextureInfo GetTexture()
		{
			return TextureInfo;
		}

		/// <summary>
		/// プライオリティ設定
		/// </summary>
		/// <param name="priority">スプライトのプライオリティ</param>
		public void SetPriority(int priority = -1)
		{
			// Passing -1 detaches the sprite, but only if it was attached.
			if (priority == -1) {
				if (spriteSetPriority != -1) {
					Graphics.Scene.RemoveChild(this, false);
				}
			}
			else if (priority != spriteSetPriority) {
				if (spriteSetPriority != -1) {
					Graphics.Scene.RemoveChild(this, false);
				}
				Graphics.Scene.AddChild(this, priority);
			}
			spritePriority = priority;
			// Both fields are updated together, so after this call an attached sprite is always at
			// spritePriority.
			spriteSetPriority = priority;
		}

		/// <summary>
		/// One animation step: a tile pattern number and how long it is shown, in seconds.
		/// </summary>
		public class Anime
		{
			public int	pattern;
			public float	time;
			public Anime()
			{
			}
			public Anime(int p, float t)
			{
				pattern = p;
				time = t;
			}
		}

		/// <summary>
		/// スプライトアニメスケジューラ
		/// </summary>
		/// <param name="dt">経過時間</param>
		private void SpriteAnimeProc(float dt)
		{
			if (spriteAnimeMode == ANIME_STOP) return;
			bool change = false;

			spriteAnimePlayTime += dt;
			// spriteAnime[i].time holds cumulative end times, so one long dt can skip several
			// patterns in a single loop.
			while (spriteAnimePlayTime >= spriteAnime[spriteAnimePattern].time) {
				change = true;
				spriteAnimePattern++;
				if (spriteAnimePattern < spriteAnimeNum) continue;
				if (spriteAnimeMode == ANIME_ONCE) {
					// ANIME_ONCE stops on the last pattern and detaches itself from SpriteProc.
					spriteAnimePlayTime = spriteAnimeTotalTime;
					spriteAnimePattern = spriteAnimeNum - 1;
					spriteAnimeMode = ANIME_STOP;
					spriteAnimeProc = null;
					break;
				}
				// LOOP wraps the elapsed time rather than zeroing it, so the overshoot carries
				// into the next cycle: with total 0.6 and play time 0.75, it resumes at 0.15.
				spriteAnimePlayTime = spriteAnimePlayTime % spriteAnimeTotalTime;
				spriteAnimePattern = 0;
			}

			if (change) {
				int no = spriteAnime[spriteAnimePattern].pattern;
				// Tile rows are counted from the bottom. With 4x2 tiles, pattern 5 gives column 1
				// and row 2-1-1=0, the bottom row.
				TileIndex2D = new Vector2i(no % TextureInfo.NumTiles.X, TextureInfo.NumTiles.Y - no / TextureInfo.NumTiles.X - 1);
			}
		}

		/// <summary>
		/// アニメ設定
		/// </summary>
		/// <param name="mode">アニメモード</param>
		/// <param name="pattern">スプライトパターンの列</param>
		public void SetSpriteAnime(int mode, Anime[] pattern)
		{
			int ptn_num = pattern.Length;
			float total = 0;
			Anime[] newp = new Anime[ptn_num];
			for (int i=0; i < ptn_num ; i++) {
				newp[i] = new Anime();
				newp[i].pattern = pattern[i].pattern;
				total += pattern[i].time;
				newp[i].time = total;
			}
			spriteAnime = newp;
			spriteAnimeNum = ptn_num;
			spriteAnimeMode = mode;
			spriteAnimePattern = 0;
			spriteAnimeTotalTime = total;
			spriteAnimePlayTime = 0;

			// The first pattern is shown at once, rather than after its duration has run.
			int no = spriteAnime[spriteAnimePattern].pattern;
			TileIndex2D = new Vector2i(no % TextureInfo.NumTiles.X, TextureInfo.NumTiles.Y - no / TextureInfo.NumTiles.X - 1);

			spriteAnimeProc = SpriteAnimeProc;
		}

		/// <summary>
		/// アニメ設定
		/// </summary>
		/// <param name="mode">アニメモード</param>
		/// <param name="start">開始パターン</param>
		/// <param name="end">終了パターン</param>
		/// <param name="time">切り替え間隔</param>
		public void SetSpriteAnime(int mode, int start, int end, float time)
		{
			// Inclusive count: start 2 and end 5 give four patterns.
			int ptn_num = end - start + 1;
			float total = 0;
			Anime[] newp = new Anime[ptn_num];
			for (int i=0; i < ptn_num ; i++) {
				newp[i] = new Anime();
				newp[i].pattern = start + i;
				total += time;
				newp[i].time = total;
			}
			spriteAnime = newp;
			spriteAnimeNum = ptn_num;
			spriteAnimeMode = mode;
			spriteAnimePattern = 0;
			spriteAnimeTotalTime = total;
			spriteAnimePlayTime = 0;

			int no = spriteAnime[spriteAnimePattern].pattern;
			TileIndex2D = new Vector2i(no % TextureInfo.NumTiles.X, TextureInfo.NumTiles.Y - no / TextureInfo.NumTiles.X - 1);

			spriteAnimeProc = SpriteAnimeProc;
		}

		/// <summary>
		/// アニメ解除
		/// </summary>
		public void SetSpriteAnime()
		{
			spriteAnime = null;
			spriteAnimeProc = null;
		}

		/// <summary>
		/// スプライトスケジューラ
		/// </summary>
		/// <param name="dt">経過時間</param>
		public void SpriteProc(float dt)
		{
			// The animation advances before the user proc runs, so the proc sees this frame's
			// tile.
			if (spriteAnimeProc != null) spriteAnimeProc(dt);
			if (spriteProc != null) spriteProc(dt);
		}
		
		/// <summary>
		/// スケジューラ設定
		/// </summary>
		/// <param name="proc">プレイヤスケジューラ</param>
		public void SetSchedule(DSchedulerFunc proc)
		{
			spriteProc = proc;
		}

		/// <summary>
		/// スケジューラ解除
		/// </summary>
		public void DeleteSchedule()
		{
			spriteProc = null;
		}

		/// <summary>
		/// 位置取得
		/// </summary>
		/// <returns>設定した位置</returns>
		public Vector2 GetPosition()
		{
			return spritePos;
		}

		/// <summary>
		/// オフセット取得
		/// </summary>
		/// <returns>設定したオフセット</returns>
		public Vector2 GetOffset()
		{
			return spriteOffset;
		}

		/// <summary>
		/// 拡大率取得
		/// </summary>
		/// <returns>設定した拡大率</returns>
		public Vector2 GetScale()
		{
			return spriteScale;
		}

		/// <summary>
		/// 回転角取得
		/// </summary>
		/// <returns>設定した回転角</returns>
		public float GetRotate()
		{
			return spriteRot;
		}

		/// <summary>
		/// スプライトパターン取得
		/// </summary>
		/// <returns>設定したスプライトパターン</returns>
		public float GetPattern()
		{
			return spritePattern;
		}

		/// <summary>
		/// 中心取得
		/// </summary>
		/// <returns>設定した中心</returns>
		public Vector2 GetCenter()
		{
			return spriteCenter;
		}

		/// <summary>
		/// 色取得
		/// </summary>
		/// <returns>設定した色</returns>
		public Vector4 GetColor()
		{
			return spriteColor;
		}

		/// <summary>
		/// 位置設定
		/// </summary>
		/// <param name="x">スプライトのx座標</param>
		/// <param name="y">スプライトのy座標</param>
		public void SetPosition(float x = 0f, float y = 0f)
		{
			spritePos.X = x;
			spritePos.Y = y;
			// Positions are in units of 240 pixels measured from the point (427,240): x=1 maps to
			// pixel 667.
			Position = (spritePos + spriteOffset) * new Vector2(240, 240) + new Vector2(427, 240);
		}

		/// <summary>
		/// 位置設定
		/// </summary>
		/// <param name="pos">スプライトの座標</param>
		public void SetPosition(Vector2 pos)
		{
			spritePos = pos;
			Position = (spritePos + spriteOffset) * new Vector2(240, 240) + new Vector2(427, 240);
		}

		/// <summary>
		/// オフセット設定
		/// </summary>
		/// <param name="x">スプライトのx座標オフセット量</param>
		/// <param name="y">スプライトのy座標オフセット量</param>
		public void SetOffset(float x = 0f, float y = 0f)
		{
			spriteOffset.X = x;
			spriteOffset.Y = y;
			Position = (spritePos + spriteOffset) * new Vector2(240, 240) + new Vector2(427, 240);
		}

		/// <summary>
		/// オフセット設定
		/// </summary>
		/// <param name="offset">スプライトの座標オフセット量</param>
		public void SetOffset(Vector2 offset)
		{
			spriteOffset = offset;
			Position = (spritePos + spriteOffset) * new Vector2(240, 240) + new Vector2(427, 240);
		}

		/// <summary>
		/// 拡大率設定
		/// </summary>
		/// <param name="x">スプライトのx座標拡大率</param>
		/// <param name="y">スプライトのy座標拡大率</param>
		public void SetScale(float x = 1, float y = 1)
		{
			spriteScale.X = x;
			spriteScale.Y = y;
			Scale = spriteScale;
		}

		/// <summary>
		/// 拡大率設定
		/// </summary>
		/// <param name="scale">スプライトの座標拡大率</param>
		public void SetScale(Vector2 scale)
		{
			spriteScale = scale;
			Scale = spriteScale;
		}

		/// <summary>
		/// 回転角設定
		/// </summary>
		/// <param name="r">スプライトの回転角</param>
		public void SetRotate(float r = 0f)
		{
			// The engine rotation is relative, so only the change from the last angle is applied.
			// Rotating by other means puts spriteRot out of step.
			Rotate(r - spriteRot);
			spriteRot = r;
		}

		/// <summary>
		/// スプライトパターン設定
		/// </summary>
		/// <param name="pat">スプライトパターン</param>
		public void SetPattern(int pat = 0)
		{
			if (TextureInfo == null) {
				spritePattern = pat;
			} else {
				// The pattern wraps at the tile count: with 8 tiles, 9 becomes 1.
				spritePattern = pat % (TextureInfo.NumTiles.X * TextureInfo.NumTiles.Y);
				TileIndex2D = new Vector2i(spritePattern % TextureInfo.NumTiles.X, TextureInfo.NumTiles.Y - spritePattern / TextureInfo.NumTiles.X - 1);
				if (spriteAnime != null) {
					// With an animation set, play time is moved to the start of the step that
					// shows this tile (0 when no step shows it).
					pat = System.Array.FindIndex(spriteAnime, a => a.pattern == spritePattern) - 1;
					if (pat < 0) {
						spriteAnimePlayTime = 0;
					} else {
						spriteAnimePlayTime = spriteAnime[pat].time;
					}
				}
			}
		}

		private float	animeFrame;

		/// <summary>
		/// スプライトアニメフレーム設定
		/// </summary>
		/// <param name="frm">フレーム</param>
		public void SetFrame(float frm = 0f, int mode = 1)
		{
			float MAX_FRAME = GetMaxFrame();

			animeFrame = frm;
			switch (mode) {
			case 1:
				// Mode 1 clamps to the range 0 to MAX_FRAME; the tile shown never goes past the
				// last one.
				if (animeFrame > MAX_FRAME) animeFrame = MAX_FRAME;
				if (animeFrame < 0)       animeFrame = 0;
				if (animeFrame > MAX_FRAME - 1) {
					SetPattern((int)(MAX_FRAME - 1));
				} else {
					SetPattern((int)(animeFrame));
				}
				break;
			case 2:
				// Mode 2 wraps the frame by a single period, so steps larger than MAX_FRAME are
				// not fully reduced.
				if (animeFrame >= MAX_FRAME) animeFrame -= MAX_FRAME;
				if (animeFrame < 0)        animeFrame += MAX_FRAME;
				SetPattern((int)(animeFrame));
				break;
			}
		}

		/// <summary>
		/// スプライトアニメ相対フレーム設定
		/// </summary>
		/// <param name="frm">フレーム</param>
		public void StepFrame(float frm, int mode = 1)
		{
			SetFrame(animeFrame + frm, mode);
		}

		/// <summary>
		/// 最大フレーム数取得
		/// </summary>
		/// <returns>フレーム数</returns>
		public float GetMaxFrame()
		{
			if (TextureInfo != null) {
				return TextureInfo.NumTiles.X * TextureInfo.NumTiles.Y;
			} else return 0;
		}


		/// <summary>
		/// スプライトアニメフレーム取得
		/// </summary>
		/// <returns>フレーム数</returns>
		public float GetFrame()
		{
			return animeFrame;
		}


		/// <summary>
		/// 中心設定
		/// </summary>
		/// <param name="x">スプライトの中心x</param>
		/// <param name="y">スプライトの中心y</param>
		public void SetCenter(float x = 0f, float y = 0f)
		{
			spriteCenter.X = x;
			spriteCenter.Y = y;
			CenterSprite(spriteCenter);
		}

		/// <summary>
		/// 色設定
		/// </summary>
		/// <param name="r">赤の輝度 0〜1</param>
		/// <param name="g">緑の輝度 0〜1</param>
		/// <param name="b">青の輝度 0〜1</param>
		/// <param name="a">α値 0〜1</param>
		public void SetColor(float r = 1, float g = 1, float b = 1, float a = 1)
		{
			spriteColor.R = r;
			spriteColor.G = g;
			spriteColor.B = b;
			spriteColor.A = a;
			Color = spriteColor;
		}

		/// <summary>
		/// 色設定
		/// </summary>
		/// <param name="rgba">カラー</param>
		public void SetColor(Vector4 rgba)
		{
			spriteColor = rgba;
			Color = spriteColor;
		}

		// ブレンド関数
		public static BlendFuncFactor GL_ONE = BlendFuncFactor.One;
		public static BlendFuncFactor GL_ZERO = BlendFuncFactor.Zero;
		public static BlendFuncFactor GL_SRC_ALPHA = BlendFuncFactor.SrcAlpha;
		public static BlendFuncFactor GL_ONE_MINUS_SRC_ALPHA = BlendFuncFactor.OneMinusSrcAlpha;
		public static BlendFuncFactor GL_DST_ALPHA = BlendFuncFactor.DstAlpha;
		public static BlendFuncFactor GL_ONE_MINUS_DST_ALPHA = BlendFuncFactor.OneMinusDstAlpha;
		public static BlendFuncFactor GL_SRC_COLOR = BlendFuncFactor.SrcColor;
		public static BlendFuncFactor GL_ONE_MINUS_SRC_COLOR = BlendFuncFactor.OneMinusSrcColor;
		public static BlendFuncFactor GL_DST_COLOR = BlendFuncFactor.DstColor;
		public static BlendFuncFactor GL_ONE_MINUS_DST_COLOR = BlendFuncFactor.OneMinusDstColor;
		public static BlendFuncFactor GL_SRC_ALPHA_SATURATE = BlendFuncFactor.SrcAlphaSaturate;

		/// <summary>
		/// 合成係数の設定 
		/// </summary>
		/// <param name="sfactor">Source Pixel Count</param>
		/// <param name="dfactor">Destination Pixel Count</param>
		public void SetBlendFunc(BlendFuncFactor sfactor = BlendFuncFactor.SrcAlpha, BlendFuncFactor dfactor = BlendFuncFactor.OneMinusSrcAlpha)
		{
			// The equation is always Add, combined as src*sfactor + dst*dfactor.
			BlendMode = new Sce.PlayStation.HighLevel.GameEngine2D.Base.BlendMode(true, new Sce.PlayStation.Core.Graphics.BlendFunc(BlendFuncMode.Add, sfactor, dfactor));
		}

		// スプライト名
		private string spriteName;
		// スプライトが属するスプライト管理クラス
		private SpriteLayer spriteLayer;
		// スプライトの位置
		private Vector2 spritePos;
		// オフセット
		private Vector2 spriteOffset;
		// 拡大率
		private Vector2 spriteScale;
		// 色（RGBA）
		private Vector4 spriteColor;
		// 回転角
		private float spriteRot;
		// パターン
		private int spritePattern;
		// 中心座標
		private Vector2 spriteCenter;
		// プライオリティフラグ
		private int spritePriority;
		// プライオリティ設定
		private int spriteSetPriority;
		// 速度
		public Vector3 spriteSpeed;
		// ステータス
		private uint spriteStatus;
		// スプライトパターン
		private Anime[] spriteAnime;
		// ステータス数
		private int spriteAnimeNum;
		// アニメ種別
		private int spriteAnimeMode;
		// アニメパターン番号
		private int spriteAnimePattern;
		// トータル時間
		private float spriteAnimeTotalTime;
		// 経過時間
		private float spriteAnimePlayTime;
		// スケジューラ
		private DSchedulerFunc spriteProc;
		// アニメスケジューラ
		private DSchedulerFunc spriteAnimeProc;
	}
}
