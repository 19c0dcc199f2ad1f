/*
 * Loads the textures that cube sprites and their effects draw from, and keeps a fixed pool of 256
 * sprites that are handed out instead of being created on demand. InitCubeData must run first. It
 * fills the per-colour texture tables from path tables indexed 1 to 4 and points slot 0 at slot 1.
 * It then loads the effect sheets, creates the hidden pool sprites on the given layer and stores
 * that layer. AssigenSprite then scans the pool round-robin from a shared cursor, resets and marks
 * the first sprite whose STATUS_USE flag is clear, and returns it, or null when every slot is
 * taken.
 */
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Pritalor
{
	class CubeData
	{
		// キューブのアクション（CubeInfo.SetCubeAction）
		public const int CUBE_ACTION_NORMAL = 0;			// 通常
		public const int CUBE_ACTION_NORMAL_GY = 1;			// 色が変わる
		public const int CUBE_ACTION_BLACK_GY = 2;			// 黒からグレーに戻る
		public const int CUBE_ACTION_GY_BLACK = 3;			// スキルキューブになる
		public const int CUBE_ACTION_CHANGE = 4;			// 番号が変わる
		public const int CUBE_ACTION_CHANGE_NEXT = 5;		// 番号が次へ（マルチを右回転）
		public const int CUBE_ACTION_CHANGE_BACK = 6;		// 番号が前へ（マルチを左回転）
		public const int CUBE_ACTION_EXP = 7;				// 破壊
		public const int CUBE_ACTION_NEXT_SELECT = 8;		// 空きマスで次のキューブを待つ
		public const int CUBE_ACTION_NEXT_SELECT_LOOP = 9;	// 次のキューブを出す
		public const int CUBE_ACTION_INIT = 10;				// 新しいキューブが現れる

		public PritalorCube pritalorCube = null;
		public PritalorPlayer pritalorPlayer = null;
		public TextureInfo	expTexture = null;
		public TextureInfo	expFlashTexture = null;
		public TextureInfo	expBrightTexture = null;
		public TextureInfo	energyBallTexture = null;
		public SpriteLayer  spriteLayer = null;
		/// <summary>
		/// Pool filled once by InitCubeData. A sprite counts as free while its STATUS_USE flag
		/// reads 0. AssigenSprite only ever sets that flag, so a sprite becomes available again
		/// only once STATUS_USE is cleared on it.
		/// </summary>
		public Sprite[]     shareSprite = new Sprite[256];
		/// <summary>
		/// Slot where the next pool scan starts. After each assignment it points one past the
		/// sprite handed out, wrapping from 256 to 0, so a just-released slot is revisited last.
		/// </summary>
		public int shareSpriteIndex;

		#region Texture
		/// <summary>
		/// Path tables are indexed by cube number 1 to 4. Index 0 is never loaded, because
		/// InitCubeData starts its loop at 1 and aliases slot 0 afterwards.
		/// </summary>
		private string[] CubeTexture = new string[] 
		{   "", "game/image/bl_nrm_01", "game/image/bl_nrm_02", "game/image/bl_nrm_03" ,"game/image/bl_nrm_04" };
		private string[] CubeBlackTexture = new string[] 
		{   "", "game/image/bl_blk_01", "game/image/bl_blk_02", "game/image/bl_blk_03" ,"game/image/bl_blk_04" };
		private string[] CubeOraTexture = new string[] 
		{   "", "game/image/bl_ora_01", "game/image/bl_ora_02", "game/image/bl_ora_03" ,"game/image/bl_ora_04" };
		private string[] CubeRedTexture = new string[] 
		{   "", "game/image/bl_red_01", "game/image/bl_red_02", "game/image/bl_red_03" ,"game/image/bl_red_04" };
		private string[] MultiTexture = new string[] 
		{   "", "game/image/bl_mlt_01", "game/image/bl_mlt_02", "game/image/bl_mlt_03" ,"game/image/bl_mlt_04" };
		private string[] MultiBlackTexture = new string[] 
		{   "", "game/image/bl_mlt_b01", "game/image/bl_mlt_b02", "game/image/bl_mlt_b03" ,"game/image/bl_mlt_b04" };
		/// <summary>
		/// The multi orange and red tables name the same paths as the plain orange and red tables,
		/// so each pair loads the same images.
		/// </summary>
		private string[] MultiOraTexture = new string[] 
		{   "", "game/image/bl_ora_01", "game/image/bl_ora_02", "game/image/bl_ora_03" ,"game/image/bl_ora_04" };
		private string[] MultiRedTexture = new string[] 
		{   "", "game/image/bl_red_01", "game/image/bl_red_02", "game/image/bl_red_03" ,"game/image/bl_red_04" };
		/// <summary>
		/// The special tables repeat one path in every numbered slot, so all four numbers load the
		/// same image.
		/// </summary>
		private string[] SpecialTexture = new string[] 
		{   "", "game/image/bl_nrm_str", "game/image/bl_nrm_str", "game/image/bl_nrm_str" ,"game/image/bl_nrm_str" };
		private string[] SpecialBlackTexture = new string[] 
		{   "", "game/image/bl_blk_str", "game/image/bl_blk_str", "game/image/bl_blk_str" ,"game/image/bl_blk_str" };
		private string[] SpecialOraTexture = new string[] 
		{   "", "game/image/bl_ora_str", "game/image/bl_ora_str", "game/image/bl_ora_str" ,"game/image/bl_ora_str" };
		private string[] SpecialRedTexture = new string[] 
		{   "", "game/image/bl_red_str", "game/image/bl_red_str", "game/image/bl_red_str" ,"game/image/bl_red_str" };
		/// <summary>
		/// Five slots let a cube number from 0 to 4 index these tables directly. Once InitCubeData
		/// has run, slot 0 holds the same texture as slot 1.
		/// </summary>
		public TextureInfo[] cubeTexture = new TextureInfo[5];
		public TextureInfo[] cubeBlackTexture = new TextureInfo[5];
		public TextureInfo[] cubeOraTexture = new TextureInfo[5];
		public TextureInfo[] cubeRedTexture = new TextureInfo[5];
		public TextureInfo[] multiTexture = new TextureInfo[5];
		public TextureInfo[] multiBlackTexture = new TextureInfo[5];
		public TextureInfo[] multiOraTexture = new TextureInfo[5];
		public TextureInfo[] multiRedTexture = new TextureInfo[5];
		public TextureInfo[] specialTexture = new TextureInfo[5];
		public TextureInfo[] specialBlackTexture = new TextureInfo[5];
		public TextureInfo[] specialOraTexture = new TextureInfo[5];
		public TextureInfo[] specialRedTexture = new TextureInfo[5];
		public TextureInfo[] effectBlkChange = new TextureInfo[4];
		public TextureInfo[] effectSpChange = new TextureInfo[6];
		#endregion

		#region Initialize
		/// <summary>
		/// Call once, before any texture table or the sprite pool is read. The layer both loads
		/// every texture and creates the pool sprites. Calling it again would create another 256
		/// sprites and replace the pool references.
		/// </summary>
		public void InitCubeData(SpriteLayer layer)
		{
			Graphics.UpdateNowLoading();
			for (int i = 1; i < 5; i++) 
			{
				cubeTexture[i] = layer.LoadTexture(CubeTexture[i], new Vector2i(10, 1));
				cubeBlackTexture[i] = layer.LoadTexture(CubeBlackTexture[i], new Vector2i(10, 1));
				cubeOraTexture[i] = layer.LoadTexture(CubeOraTexture[i], new Vector2i(10, 1));
				cubeRedTexture[i] = layer.LoadTexture(CubeRedTexture[i], new Vector2i(10, 1));
				multiTexture[i] = layer.LoadTexture(MultiTexture[i], new Vector2i(10, 1));
				multiBlackTexture[i] = layer.LoadTexture(MultiBlackTexture[i], new Vector2i(10, 1));
				multiOraTexture[i] = layer.LoadTexture(MultiOraTexture[i], new Vector2i(10, 1));
				multiRedTexture[i] = layer.LoadTexture(MultiRedTexture[i], new Vector2i(10, 1));
				specialTexture[i] = layer.LoadTexture(SpecialTexture[i], new Vector2i(10, 1));
				specialBlackTexture[i] = layer.LoadTexture(SpecialBlackTexture[i], new Vector2i(10, 1));
				specialOraTexture[i] = layer.LoadTexture(SpecialOraTexture[i], new Vector2i(10, 1));
				specialRedTexture[i] = layer.LoadTexture(SpecialRedTexture[i], new Vector2i(10, 1));
				Graphics.UpdateNowLoading();
			}
			// Aliasing slot 0 to slot 1 means a cube number of 0 draws with number 1's texture
			// rather than finding a null entry.
			cubeTexture[0] = cubeTexture[1];
			cubeBlackTexture[0] = cubeBlackTexture[1];
			cubeOraTexture[0] = cubeOraTexture[1];
			cubeRedTexture[0] = cubeRedTexture[1];
			multiTexture[0] = multiTexture[1];
			multiBlackTexture[0] = multiBlackTexture[1];
			multiOraTexture[0] = multiOraTexture[1];
			multiRedTexture[0] = multiRedTexture[1];
			specialTexture[0] = specialTexture[1];
			specialBlackTexture[0] = specialBlackTexture[1];
			specialOraTexture[0] = specialOraTexture[1];
			specialRedTexture[0] = specialRedTexture[1];
			expTexture = layer.LoadTexture("game/image/eff_exp_01", new Vector2i(5, 3));
			expFlashTexture = layer.LoadTexture("game/image/eff_fsh_01");
			expBrightTexture = layer.LoadTexture("game/image/eff_brt_01");
			energyBallTexture = layer.LoadTexture("game/image/eff_pht_01", new Vector2i(3, 1));
			effectBlkChange[0] = layer.LoadTexture("game/image/eff_blk_dust", new Vector2i(3, 1));
			effectBlkChange[1] = layer.LoadTexture("game/image/eff_blk_inva", new Vector2i(12, 1));
			effectBlkChange[2] = layer.LoadTexture("game/image/eff_blk_doyo", new Vector2i(3, 1));
			effectBlkChange[3] = layer.LoadTexture("game/image/eff_blk_lumi", new Vector2i(2, 1));
			Graphics.UpdateNowLoading();
			effectSpChange[0] = layer.LoadTexture("game/image/eff_mlt_01a", new Vector2i(3, 1));
			effectSpChange[1] = layer.LoadTexture("game/image/eff_mlt_02a", new Vector2i(3, 1));
			effectSpChange[2] = layer.LoadTexture("game/image/eff_mlt_03a", new Vector2i(2, 1));
			effectSpChange[3] = layer.LoadTexture("game/image/eff_mlt_04a");
			effectSpChange[4] = layer.LoadTexture("game/image/eff_mlt_01b", new Vector2i(2, 1));
			effectSpChange[5] = layer.LoadTexture("game/image/eff_mlt_04b");
			Graphics.UpdateNowLoading();
			shareSpriteIndex = 0;
			// Every pool sprite is created up front and hidden by clearing STATUS_DISPLAY.
			// AssigenSprite treats a sprite as free only when STATUS_USE reads 0.
			for(int i = 0; i < 256; i++)
			{
				shareSprite[i] = layer.CreateSprite();
				shareSprite[i].UnSetStatus(Sprite.STATUS_DISPLAY);
			}
			// The layer is stored only after all textures and sprites have been created on it.
			spriteLayer = layer;
		}
		//	スプライト生成
		public Sprite AssigenSprite()
		{
			// Scanning from the cursor rather than from 0 spreads assignments around the pool.
			int index = shareSpriteIndex;
			// At most 256 probes, one per slot, so a full pool is detected after one full circle.
			// Example: with the cursor at 250, slots 250 to 255 in use and slot 0 free, the probes
			// run 250 through 255, wrap to 0 and return slot 0, leaving the cursor at 1.
			for (int i = 0; i < 256; i++) 
			{
				Sprite spr = shareSprite[index];
				if (spr.GetStatus(Sprite.STATUS_USE) == 0) 
				{
					// Resets each property a previous holder may have changed, so a reused sprite
					// starts like a fresh one. Its display flag is left as it was.
					spr.SetPosition(0, 0);
					spr.SetOffset(0, 0);
					spr.SetCenter(0, 0);
					spr.SetScale(1,1);
					spr.SetRotate(0);
					spr.SetColor(1, 1, 1, 1);
					spr.SetPattern(0);
					spr.SetBlendFunc(BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
					spr.spriteSpeed = new Vector3(0, 0, 0);
					spr.SetStatus(Sprite.STATUS_USE);
					// Advancing the cursor past the chosen slot keeps the next call from probing a
					// sprite it already knows is taken.
					if (++index >= 256) index = 0;
					shareSpriteIndex = index;
					return spr;
				}
				if (++index >= 256) index = 0;
				
			}
			// Reached only when every slot carries STATUS_USE. The cursor is left unchanged, and
			// callers must handle the null.
			return null;
		}
		#endregion
	}
}
