/*
 * Draws the in-game HUD and short animated messages on a GameEngine2D sprite layer, run once per
 * frame as a Task through InfoDisplayMain. InitInfoDisplay(pritalor, layer) must run first: it
 * loads textures, fills a pool of 64 message sprites, clears the eight message slots and builds
 * the HUD sprites that pritalorPlayer.gameMode calls for. Each frame DispScore rewrites the HUD
 * digits from the player's counters, and DispInfo steps every active message slot through its
 * fade, scale and hold phases, then hands its sprites back to the pool. SetInfo starts a message
 * in the first free slot. A pool sprite counts as free while its STATUS_DISP flag is clear, so
 * showing and hiding a sprite is also how it is claimed and returned.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;

namespace Pritalor
{
	/// <summary>
	/// Holds two separate sprite sets: message sprites borrowed from a shared pool and recycled,
	/// and HUD sprites that InitDispScore creates once per game mode and that stay for the life of
	/// the instance.
	/// </summary>
	class InfoDisplay : Task
	{
		/// <summary>
		/// At most eight messages run at once; SetInfo ignores a request when all eight slots are
		/// taken.
		/// </summary>
		const int MAX_DISP_INFO = 8;
		
		/// <summary>
		/// Message kinds passed to SetInfo and stored in infoType; NO_INFO marks a free slot, so a
		/// live message always carries one of the non-zero values.
		/// </summary>
		public const int NO_INFO		= 0;
		public const int INFO_GAME_OVER = 1;	
		public const int INFO_TIMEUP	= 2;
		public const int INFO_CLEAR		= 3;
		public const int INFO_FEILURE	= 4;
		public const int INFO_LEVEL_UP	= 5;
		public const int INFO_READY_START	= 6;
		public const int INFO_SCORE			= 7;
		public const int INFO_COMBO			= 8;
		public const int INFO_BOUNS			= 9;
		
		
		PritalorPlayer		pritalorPlayer;
		SpriteLayer			spriteLayer;
		
		/// <summary>
		/// Sixteen entries are allocated, but InitInfoDisplay fills only the 13 listed in
		/// InfoTextureList, each at the same index; SetInfo picks textures by those indices.
		/// </summary>
		TextureInfo[]		infoTexture		= new TextureInfo[16];
		
		/// <summary>
		/// Shared pool for all messages; a sprite is in use exactly while its STATUS_DISP flag is
		/// set.
		/// </summary>
		Sprite[]			infoSpriteList	= new Sprite[64];
		
		/// <summary>
		/// Parallel per-slot arrays: infoType marks the slot live, infoStatus is its animation
		/// phase, infoTimer holds seconds accumulated during a hold phase, and infoSprite lists the
		/// pool sprites it owns.
		/// </summary>
		int[]				infoType		= new int[MAX_DISP_INFO];
		int[]				infoStatus		= new int[MAX_DISP_INFO];
		float[]				infoTimer		= new float[MAX_DISP_INFO];
		int[]				infoParam		= new int[MAX_DISP_INFO];
		int[]				infoSpriteNum	= new int[MAX_DISP_INFO];
		/// <summary>
		/// Up to 16 pool sprites per slot; unused entries stay null and every loop over a slot
		/// skips them. Entries keep their references after a message ends and are nulled only when
		/// SetInfo reuses the slot.
		/// </summary>
		Sprite[,]			infoSprite		= new Sprite[MAX_DISP_INFO, 16];
			
		TextureInfo[]		scoreBordTexture	= new TextureInfo[2];
		TextureInfo			numberTexture;
		TextureInfo			timerNumberTexture;
		TextureInfo			scoreTextTexture;		
		TextureInfo			hiScoreTextTexture;		
		TextureInfo			levelTextTexture;		
		TextureInfo			cubesTextTexture;
		TextureInfo			numberTextTexture;		
		TextureInfo			turnTextTexture;
		TextureInfo			limitTextTexture;		
		TextureInfo			timeBordTexture;
		TextureInfo			restBordTexture;
		
		
		
		/// <summary>
		/// HUD digit rows hold their digits from the right: element 0 sits rightmost, and
		/// InitDispScore places each later element further left.
		/// </summary>
		Sprite[]		scoreBordSprite	= new Sprite[2];
		Sprite			scoreTextSprite;
		Sprite[]		scoreSprite		= new Sprite[9];
		Sprite			hiScoreTextSprite;
		Sprite[]		hiScoreSprite	= new Sprite[9];
		Sprite			levelTextSprite;
		Sprite[]		levelSprite		= new Sprite[3];
		Sprite			cubesTextSprite;
		Sprite[]		cubesSprite		= new Sprite[5];
		Sprite			numberTextSprite;
		Sprite[]		numberSprite	= new Sprite[2];
		Sprite			turnTextSprite;
		Sprite[]		turnSprite		= new Sprite[2];
		Sprite			limitTextSprite;
		Sprite[]		limitSprite		= new Sprite[2];
		Sprite			timeBordSprite;
		Sprite[]		timerSprite		= new Sprite[3];
		Sprite			restBordSprite;
		Sprite[]		restSprite		= new Sprite[2];

		/// <summary>
		/// The order fixes the texture indices SetInfo uses: 0 ready, 1 start, 2 level up, 3 and 4
		/// the two textures INFO_BOUNS chooses between, 5 to 8 the four end messages, 9 the combo
		/// label, 10 the bonus label, 11 the points label, and 12 the digit sheet.
		/// </summary>
		string[]		InfoTextureList = 
		{
 			"game/image/b_ready",		// 6
 			"game/image/b_start",
 			"game/image/b_levelup",		// 5
			"game/image/b_exllent",
 			"game/image/b_perfect",
 			"game/image/b_gameover",	// 1
 			"game/image/b_timeup",
 			"game/image/b_clear",
			"game/image/b_feilure",
			"game/image/b_combo",
			"game/image/b_bonus",
			"game/image/b_pts",
			"game/image/b_pts_number"
	    };

		
		/// <summary>
		/// Starts asleep. The task only runs once InitInfoDisplay(pritalor, layer) has set status 0.
		/// </summary>
		public InfoDisplay()
		{
			// Marks every slot free so DispInfo has nothing to animate before initialisation; the
			// pool array holds no sprites yet.
			for (int i = 0; i < MAX_DISP_INFO; i++){
				infoType[i] = NO_INFO;
			}
			// InfoDisplayMain becomes the per-frame body. It reads pritalorPlayer and the HUD
			// sprites, which exist only after the two-argument InitInfoDisplay.
			SetProcess(InfoDisplayMain);
			SetStatus(TASK_SLEEP);
		}
		
		~InfoDisplay()
		{
		}

		/// <summary>
		/// Hides every pool sprite and frees all slots at once, ending any message without its
		/// fade-out. It needs the pool that the two-argument overload fills, because it calls into
		/// all 64 sprites.
		/// </summary>
		public void InitInfoDisplay()
		{
			for (int i = 0; i < 64; i++){
				infoSpriteList[i].UnSetStatus(Sprite.STATUS_DISP);
			}
			for (int i = 0; i < MAX_DISP_INFO; i++){
				infoType[i] = NO_INFO;
			}
		}

		/// <summary>
		/// Order matters: textures load before the pool is made, the pool is made before
		/// InitInfoDisplay() hides it, and the HUD is built before the status change lets the task
		/// run.
		/// </summary>
		public void InitInfoDisplay(PritalorPlayer pritalor, SpriteLayer layer)
		{
			pritalorPlayer = pritalor;
			spriteLayer = layer;
			for (int i = 0; i < InfoTextureList.GetLength(0); i++){
				// Entry 12 is split into 10 frames in one row, so SetFrame(d, AXIS_X) selects the glyph
				// for digit d.
				if (i == 12){
					infoTexture[i] = spriteLayer.LoadTexture(InfoTextureList[i], new Sce.PlayStation.HighLevel.GameEngine2D.Base.Vector2i(10, 1));
				}
				else{
					infoTexture[i] = spriteLayer.LoadTexture(InfoTextureList[i]);
				}
				Graphics.UpdateNowLoading();
			}
			scoreBordTexture[0]		= spriteLayer.LoadTexture("game/image/l_bord");
			scoreBordTexture[1]		= spriteLayer.LoadTexture("game/image/r_bord");
			timeBordTexture			= spriteLayer.LoadTexture("game/image/time_bord");
			// Both HUD digit sheets are loaded as 10-frame strips like entry 12; every HUD digit
			// sprite draws from one of these two.
			numberTexture			= spriteLayer.LoadTexture("game/image/number", new Sce.PlayStation.HighLevel.GameEngine2D.Base.Vector2i(10, 1));
			timerNumberTexture		= spriteLayer.LoadTexture("game/image/t_number", new Sce.PlayStation.HighLevel.GameEngine2D.Base.Vector2i(10, 1));
			scoreTextTexture		= spriteLayer.LoadTexture("game/image/score");
			hiScoreTextTexture		= spriteLayer.LoadTexture("game/image/hiscore");
			levelTextTexture		= spriteLayer.LoadTexture("game/image/level");
			cubesTextTexture		= spriteLayer.LoadTexture("game/image/cubes");
			numberTextTexture		= spriteLayer.LoadTexture("game/image/no");
			turnTextTexture			= spriteLayer.LoadTexture("game/image/turn");
			limitTextTexture		= spriteLayer.LoadTexture("game/image/limit");
			restBordTexture			= spriteLayer.LoadTexture("game/image/rest_bord");

			// Creates the 64 pool sprites once with a centred anchor; after this point they are
			// only borrowed and returned, never recreated.
			for (int i = 0; i < 64; i++){
				infoSpriteList[i] = spriteLayer.CreateSprite();
				infoSpriteList[i].SetCenter(0.5f, 0.5f);
			}
			Graphics.UpdateNowLoading();
			// Hides the new pool sprites and frees all slots before any message can be set.
			InitInfoDisplay();
			// InitDispScore reads pritalorPlayer.gameMode, so pritalorPlayer has to be assigned first.
			InitDispScore();
			SetStatus(INIT);
		}

		/// <summary>
		/// Returns the first pool sprite whose STATUS_DISP flag is clear, with its position and
		/// offset reset to zero, or null when all 64 are shown. The sprite stays free until the
		/// caller sets STATUS_DISP, so two calls in a row without that step return the same sprite.
		/// </summary>
		private Sprite AssigenSprite()
		{
			for (int i = 0; i < 64; i++){
				if (infoSpriteList[i].GetStatus(Sprite.STATUS_DISP) == 0){
					Sprite sprite = infoSpriteList[i];
					sprite.SetPosition(0.0f, 0.0f);
					sprite.SetOffset(0.0f, 0.0f);
					return sprite;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Counts the slots whose infoType is not NO_INFO, giving 0 to MAX_DISP_INFO.
		/// </summary>
		private int GetDispNum()
		{
			int num = 0;
			for (int i = 0; i < MAX_DISP_INFO; i++){
				if (infoType[i] != NO_INFO){
					num++;
				}
			}
			return num;
		}
		
		/// <summary>
		/// Shows a message centred at the origin; the three-argument overload describes how param
		/// is used.
		/// </summary>
		public void SetInfo(int info, int param = 0)
		{
			SetInfo(info, param, new Vector2(0.0f, 0.0f));
		}
		
		/// <summary>
		/// Claims the first free slot, resets its phase, timer and sprite list, then borrows and
		/// sets up sprites for the message kind. Every sprite starts fully transparent so DispInfo
		/// can fade it in. With all eight slots busy nothing happens. Each sprite is marked
		/// STATUS_DISP right after its setup, which also removes it from the pool before the next
		/// AssigenSprite call.
		/// </summary>
		public void SetInfo(int info, int param, Vector2 pos)
		{
			int		disp = -1;
			Sprite	sprite;
			int		digit;
			float	xPos;
			
			for (int i = 0; i < MAX_DISP_INFO; i++){
				if (infoType[i] == NO_INFO){
					disp = i;
					break;
				}
			}
			if (disp > -1){
				infoType[disp] = info;
				infoStatus[disp] = 0;
				infoTimer[disp] = 0.0f;
				infoParam[disp] = param;
				infoSpriteNum[disp] = 0;
				
				// Clears leftovers from the slot's previous message, because DispInfo and
				// DeleteInfo treat every non-null entry as part of the current one.
				for (int i = 0; i < 16; i++){
					infoSprite[disp, i] = null;
				}
				
				switch(info){
				// NO_INFO is stored as given, which leaves the slot free.
				case NO_INFO:
					break;
				// The four end messages share one setup: a single sprite at three times size,
				// which DispInfo shrinks to 1.5 while fading it in.
				case INFO_GAME_OVER:
					sprite = AssigenSprite();
					infoSprite[disp, 0] = sprite;
					sprite.SetTexture(infoTexture[5]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(3.0f, 3.0f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos);

					infoStatus[disp] = 0;
					infoTimer[disp] = 0.0f;
					break;
				case INFO_TIMEUP:
					sprite = AssigenSprite();
					infoSprite[disp, 0] = sprite;
					sprite.SetTexture(infoTexture[6]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(3.0f, 3.0f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos);

					infoStatus[disp] = 0;
					infoTimer[disp] = 0.0f;
					break;
				case INFO_CLEAR:
					sprite = AssigenSprite();
					infoSprite[disp, 0] = sprite;
					sprite.SetTexture(infoTexture[7]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(3.0f, 3.0f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos);

					infoStatus[disp] = 0;
					infoTimer[disp] = 0.0f;
					break;
				case INFO_FEILURE:
					sprite = AssigenSprite();
					infoSprite[disp, 0] = sprite;
					sprite.SetTexture(infoTexture[8]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(3.0f, 3.0f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos);

					infoStatus[disp] = 0;
					infoTimer[disp] = 0.0f;
					break;
				// Level up and ready/start both begin at 1.5 times size; DispInfo shrinks only the
				// ready sprite, and the level-up sprite keeps this scale.
				case INFO_LEVEL_UP:
					sprite = AssigenSprite();
					infoSprite[disp, 0] = sprite;
					sprite.SetTexture(infoTexture[2]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(1.5f, 1.5f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos);

					infoStatus[disp] = 0;
					infoTimer[disp] = 0.0f;
					break;
				// Starts on texture 0; DispInfo switches it to texture 1 for the second half of
				// its animation.
				case INFO_READY_START:
					sprite = AssigenSprite();
					infoSprite[disp, 0] = sprite;
					sprite.SetTexture(infoTexture[0]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(1.5f, 1.5f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos);

					infoStatus[disp] = 0;
					infoTimer[disp] = 0.0f;
					break;
				// Digits of param are laid out right to left, and the combo label goes to their
				// right. If GetDigitNum reports 2, xPos starts at -0.225 + 0.075 = -0.15, so the
				// sprite for i = 0 sits at pos.X - 0.15, i = 1 at pos.X - 0.225, and the label at
				// pos.X + 0.075.
				case INFO_COMBO:
					digit = MathUtil.GetDigitNum((uint)param);
					xPos = -0.225f + 0.075f * digit / 2.0f;
					for (int i = 0; i < digit; i++){
						sprite = AssigenSprite();
						infoSprite[disp, i] = sprite;
						sprite.SetTexture(infoTexture[12]);
						sprite.SetCenter(0.5f, 0.5f);
						sprite.SetScale(1.0f, 1.0f);
						sprite.SetFrame(MathUtil.GetDigit((uint)param, i), PuzzleScene.AXIS_X);
						sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
						sprite.SetPriority(980);
						sprite.SetStatus(Sprite.STATUS_DISP);
						sprite.SetPosition(pos.X + xPos, pos.Y);
						xPos -= 0.075f;
					}
					sprite = AssigenSprite();
					// The label takes index 3, next to digit indices 0 to digit - 1, so the two
					// sets stay apart for counts of up to three digits.
					infoSprite[disp, 3] = sprite;
					sprite.SetTexture(infoTexture[9]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(1.0f, 1.0f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos.X + 0.075f * digit / 2.0f, pos.Y - 0.0075f);

					infoStatus[disp] = 0;
					infoTimer[disp] = 0.0f;
				
					break;
				// Same layout as the combo, shifted right, with the points label. For 3 digits
				// xPos starts at -0.120 + 0.1125 = -0.0075, which puts the digits at pos.X -
				// 0.0075, - 0.0825 and - 0.1575 and the label at pos.X + 0.1125.
				case INFO_SCORE:
					digit = MathUtil.GetDigitNum((uint)param);
					xPos = -0.120f + 0.075f * digit / 2.0f;
					for (int i = 0; i < digit; i++){
						sprite = AssigenSprite();
						infoSprite[disp, i] = sprite;
						sprite.SetTexture(infoTexture[12]);
						sprite.SetCenter(0.5f, 0.5f);
						sprite.SetScale(1.0f, 1.0f);
						sprite.SetFrame(MathUtil.GetDigit((uint)param, i), PuzzleScene.AXIS_X);
						sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
						sprite.SetPriority(980);
						sprite.SetStatus(Sprite.STATUS_DISP);
						sprite.SetPosition(pos.X + xPos, pos.Y);
						xPos -= 0.075f;
					}
					sprite = AssigenSprite();
					// Index 9 leaves indices 0 to 8 free for up to nine digits.
					infoSprite[disp, 9] = sprite;
					sprite.SetTexture(infoTexture[11]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(1.0f, 1.0f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos.X + 0.075f * digit / 2.0f, pos.Y - 0.0025f);

					infoStatus[disp] = 0;
					infoTimer[disp] = 0.0f;
					
					break;
				// param chooses the title texture 3 + param, so 0 and 1 select entries 3 and 4;
				// the bonus label goes 0.15 below the title.
				case INFO_BOUNS:
					sprite = AssigenSprite();
					infoSprite[disp, 0] = sprite;
					sprite.SetTexture(infoTexture[3 + param]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(1.0f, 1.0f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos.X, pos.Y);

					sprite = AssigenSprite();
					infoSprite[disp, 1] = sprite;
					sprite.SetTexture(infoTexture[10]);
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetScale(1.0f, 1.0f);
					sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 0.0f));
					sprite.SetPriority(980);
					sprite.SetStatus(Sprite.STATUS_DISP);
					sprite.SetPosition(pos.X, pos.Y - 0.15f);

					
					infoStatus[disp] = 0;
					infoTimer[disp] = 0.0f;
				
					break;
				}
			}
		}
		
		/// <summary>
		/// With NO_INFO, the default, ends every active message; otherwise it ends only the slots
		/// holding that kind. Their sprites are hidden, which returns them to the pool, and the
		/// slot is freed with no fade-out.
		/// </summary>
		private void DeleteInfo(int info = NO_INFO)
		{
			Sprite	sprite;
			
			for (int i = 0; i < MAX_DISP_INFO; i++){
				if ((info != NO_INFO && infoType[i] == info) || (info == NO_INFO && infoType[i] != NO_INFO)){
					for (int j = 0; j < 16; j++){
						sprite = infoSprite[i, j];
						if (sprite != null){
							sprite.UnSetStatus(Sprite.STATUS_DISP);
						}
					}
					infoType[i] = NO_INFO;
				}
			}
		}
		
		/// <summary>
		/// Advances each active slot by one frame. Fade steps are 1 / Environ.GetFramePerSec(t),
		/// and hold phases add Environ.GetSecPerFrame(1.0f) to infoTimer. Alpha and scale are read
		/// back from the sprite each frame, so the sprite itself is the only fade state kept
		/// between frames.
		/// </summary>
		private void DispInfo()
		{
			Sprite		sprite;
			
			for (int i = 0; i < MAX_DISP_INFO; i++){
				bool	endFlag;
				float	alpha, scale;
				Vector4	color;
				int		j;
				Vector2	pos;
				
				switch(infoType[i]){
				case NO_INFO:
					break;
				
				// Phase 0 raises alpha by 1 / GetFramePerSec(0.5) and lowers scale by 2 /
				// GetFramePerSec(0.5) each frame. If that divisor is 30, alpha reaches 1 after
				// about 30 frames and scale falls from 3.0 to 1.5 in about 23. The phase ends only
				// when both values have been clamped.
				case INFO_GAME_OVER:
				case INFO_TIMEUP:
				case INFO_CLEAR:
				case INFO_FEILURE:
					// Phase 1 has no exit in this method, so these four messages stay on screen
					// until DeleteInfo or InitInfoDisplay() frees the slot.
					sprite = infoSprite[i, 0];
					if (infoStatus[i] == 0){
						endFlag = true;
						color = sprite.GetColor();
						color.A += 1.0f / Environ.GetFramePerSec(0.5f);
						
						scale = sprite.GetScale().X;
						scale -= 2.0f / Environ.GetFramePerSec(0.5f);
						if (scale < 1.5f){
							scale = 1.5f;
						}
						else{
							endFlag = false;
						}
						sprite.SetScale(scale, scale);
						
						if (color.A > 1.0f){
							color.A = 1.0f;
						}
						else{
							endFlag = false;
						}
						sprite.SetColor(color);
						
						if (endFlag){
							infoTimer[i] = 0.0f;
							infoStatus[i]++;
						}
					}
					else if (infoStatus[i] == 1){
						// 待ちは特になし
					}
					else{
					}
					break;
					
				case INFO_LEVEL_UP:
					if (infoStatus[i] == 0){
						// Phase 0 lasts one frame and plays the level-up sound once.
						Sound.PlaySound(0, "JG01_levelup");
						infoTimer[i] = 0.0f;
						infoStatus[i]++;
					}
					else if (infoStatus[i] == 1){
						// Alpha is taken from sprite 0 and written to every sprite in the slot, so
						// they all fade together.
						sprite = infoSprite[i, 0];
						alpha = sprite.GetColor().A;
						alpha += 1.0f / Environ.GetFramePerSec(0.5f);
						if (alpha > 1.0f){
							alpha = 1.0f;
							
							infoTimer[i] = 0.0f;
							infoStatus[i]++;
						}
						for (j = 0; j < 16; j++){
							sprite = infoSprite[i, j];
							if (sprite != null){
								sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, alpha));
							}
						}
					}
					else if (infoStatus[i] == 2){
						// Holds full opacity for just over 0.5 seconds of accumulated frame time.
						infoTimer[i] += Environ.GetSecPerFrame(1.0f);
						if (infoTimer[i] > 0.5f){
							infoStatus[i]++;
						}
					}
					else if (infoStatus[i] == 3){
						sprite = infoSprite[i, 0];
						alpha = sprite.GetColor().A;
						// Fades out over about 0.25 s while moving each sprite up by
						// GetSpeed(1.0f) per frame. Once alpha drops below zero, the sprites are
						// hidden and the slot is freed.
						alpha -= 1.0f / Environ.GetFramePerSec(0.25f);
						for (j = 0; j < 16; j++){
							sprite = infoSprite[i, j];
							if (sprite != null){
								sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, alpha));
								pos = sprite.GetPosition();
								pos.Y += Environ.GetSpeed(1.0f);
								sprite.SetPosition(pos);
							}
						}
						if (alpha < 0.0f){
							for (j = 0; j < 16; j++){
								sprite = infoSprite[i, j];
								if (sprite != null){
									sprite.UnSetStatus(Sprite.STATUS_DISP);
								}
							}
							infoType[i] = NO_INFO;
						}
						else{
							// 待ち以外は上へ
						}
					}
					else{
					}
					break;

				case INFO_READY_START:
					sprite = infoSprite[i, 0];
					// Phase 0 only waits one frame before the fade starts.
					if (infoStatus[i] == 0){
						infoStatus[i]++;
					}
					else if (infoStatus[i] == 1){
						// Fades in over about 0.25 s while scale shrinks from 1.5 by 2 /
						// GetFramePerSec(1.0) per frame; if that divisor is 60, the drop of 0.5 to
						// 1.0 takes about 15 frames. Alpha and scale must both clamp before the
						// phase moves on.
						endFlag = true;
						alpha = sprite.GetColor().A;
						alpha += 1.0f / Environ.GetFramePerSec(0.25f);
						scale = sprite.GetScale().X;
						scale -= 2.0f / Environ.GetFramePerSec(1.0f);
						if (scale < 1.0f){
							scale = 1.0f;
						}
						else{
							endFlag = false;
						}
						sprite.SetScale(scale, scale);
						
						if (alpha > 1.0f){
							alpha = 1.0f;
						}
						else{
							endFlag = false;
						}
						sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, alpha));
						
						if (endFlag){
							infoTimer[i] = 0.0f;
							infoStatus[i]++;
						}
					}
					else if (infoStatus[i] == 2){
						// After more than a second of hold, the same sprite is switched to texture
						// 1 at size 1.0 and full opacity.
						infoTimer[i] += Environ.GetSecPerFrame(1.0f);
						if (infoTimer[i] > 1.0f){
							sprite.SetTexture(infoTexture[1]);
							sprite.SetCenter(0.5f, 0.5f);
							sprite.SetScale(1.0f, 1.0f);
							sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
							
							infoStatus[i]++;
						}
					}
					else if (infoStatus[i] == 3){
						// Fades out over about a second while growing by 1 / GetFramePerSec(1.0)
						// per frame with no cap. The sprite is hidden and the slot freed on the
						// frame alpha is clamped to zero.
						endFlag = true;
						alpha = sprite.GetColor().A;
						alpha -= 1.0f / Environ.GetFramePerSec(1.0f);
						scale = sprite.GetScale().X;
						scale += 1.0f / Environ.GetFramePerSec(1.0f);
						sprite.SetScale(scale, scale);
						
						if (alpha < 0.0f){
							alpha = 0.0f;
						}
						else{
							endFlag = false;
						}
						sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, alpha));

						if (endFlag){
							sprite.UnSetStatus(Sprite.STATUS_DISP);
							infoType[i] = NO_INFO;
						}
					}
					else{
					}
					break;

				// These three kinds fade in over about 0.25 s, hold for more than 1.4 s, then fade
				// out over about 0.15 s while rising; the slot is freed once alpha goes below
				// zero.
				case INFO_COMBO:
				case INFO_SCORE:
				case INFO_BOUNS:
					if (infoStatus[i] == 0){
						// Alpha comes from index 0, which is the first digit for combo and score
						// and the title for a bonus.
						sprite = infoSprite[i, 0];
						alpha = sprite.GetColor().A;
						alpha += 1.0f / Environ.GetFramePerSec(0.25f);
						if (alpha > 1.0f){
							alpha = 1.0f;
							infoTimer[i] = 0.0f;
							infoStatus[i]++;
						}
						for (j = 0; j < 16; j++){
							sprite = infoSprite[i, j];
							if (sprite != null){
								sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, alpha));
							}
						}
					}
					else if (infoStatus[i] == 1){
						infoTimer[i] += Environ.GetSecPerFrame(1.0f);
						if (infoTimer[i] > 1.4f){
							infoStatus[i]++;
						}
					}
					else if (infoStatus[i] == 2){
						sprite = infoSprite[i, 0];
						alpha = sprite.GetColor().A;
						alpha -= 1.0f / Environ.GetFramePerSec(0.15f);
						for (j = 0; j < 16; j++){
							sprite = infoSprite[i, j];
							if (sprite != null){
								sprite.SetColor(new Vector4(1.0f, 1.0f, 1.0f, alpha));
								pos = sprite.GetPosition();
								pos.Y += Environ.GetSpeed(1.0f);
								sprite.SetPosition(pos);
							}
						}
						if (alpha < 0.0f){
							for (j = 0; j < 16; j++){
								sprite = infoSprite[i, j];
								if (sprite != null){
									sprite.UnSetStatus(Sprite.STATUS_DISP);
								}
							}
							infoType[i] = NO_INFO;
						}
						else{
							// 待ち以外は上へ
						}
					}
					else{
					}
					break;
				}
			}
		}

		/// <summary>
		/// Creates the HUD sprites for pritalorPlayer.gameMode. Mode 1 gets score, hi score, cube
		/// count and timer; mode 2 gets score, hi score and level; modes 4 and 5 get puzzle number,
		/// turns, limit and remaining turns. Every mode except 7 also gets the two side boards.
		/// Each digit row starts on frame 9, and DispScore must only touch the rows built for the
		/// same mode.
		/// </summary>
		private void InitDispScore()
		{
			// スコア、HIスコアのボード設定
			if (pritalorPlayer.gameMode != 7){
				scoreBordSprite[0] = spriteLayer.CreateSprite();
				scoreBordSprite[0].SetTexture(scoreBordTexture[0]);
				scoreBordSprite[0].SetCenter(0.5f, 0.5f);
				// The boards use priority 800 and half alpha, while the text and digits use 980.
				scoreBordSprite[0].SetColor(1.0f, 1.0f, 1.0f, 0.5f);
				scoreBordSprite[0].SetPosition(-1.30f, 0.71f);
				scoreBordSprite[0].SetPriority(800);
				
				scoreBordSprite[1] = spriteLayer.CreateSprite();
				scoreBordSprite[1].SetTexture(scoreBordTexture[1]);
				scoreBordSprite[1].SetCenter(0.5f, 0.5f);
				scoreBordSprite[1].SetColor(1.0f, 1.0f, 1.0f, 0.5f);
				scoreBordSprite[1].SetPosition(1.20f, 0.80f);
				scoreBordSprite[1].SetPriority(800);
			}
			
			// HIスコア、スコアの初期化
			if (pritalorPlayer.gameMode == 1 || pritalorPlayer.gameMode == 2){
			
				scoreTextSprite = spriteLayer.CreateSprite();
				scoreTextSprite.SetTexture(scoreTextTexture);
				scoreTextSprite.SetCenter(0.5f, 0.5f);
				scoreTextSprite.SetPosition(-1.30f, 0.85f);
				scoreTextSprite.SetPriority(980);
				
				// Nine score digits run leftward from x = -1.08 in steps of 0.055, so the leftmost
				// sits at -1.08 - 8 * 0.055 = -1.52.
				Vector2	pos = new Vector2(-1.08f, 0.775f);
				
				for (int i = 0; i < 9; i++){
					scoreSprite[i] = spriteLayer.CreateSprite();
					scoreSprite[i].SetTexture(numberTexture);
					scoreSprite[i].SetCenter(0.5f, 0.5f);
					scoreSprite[i].SetPosition(pos);
					scoreSprite[i].SetPriority(980);
					scoreSprite[i].SetFrame(9, PuzzleScene.AXIS_X);
					
					pos.X -= 0.055f;
				}

				hiScoreTextSprite = spriteLayer.CreateSprite();
				hiScoreTextSprite.SetTexture(hiScoreTextTexture);
				hiScoreTextSprite.SetCenter(0.5f, 0.5f);
				hiScoreTextSprite.SetPosition(-1.30f, 0.65f);
				hiScoreTextSprite.SetPriority(980);
				
				pos = new Vector2(-1.08f, 0.575f);
				for (int i = 0; i < 9; i++){
					hiScoreSprite[i] = spriteLayer.CreateSprite();
					hiScoreSprite[i].SetTexture(numberTexture);
					hiScoreSprite[i].SetCenter(0.5f, 0.5f);
					hiScoreSprite[i].SetPosition(pos);
					hiScoreSprite[i].SetPriority(980);
					hiScoreSprite[i].SetFrame(9, PuzzleScene.AXIS_X);

					pos.X -= 0.055f;
				}
			}
			
			// エンドレスはハイスコア以外の初期化
			if (pritalorPlayer.gameMode == 2){
				levelTextSprite = spriteLayer.CreateSprite();
				levelTextSprite.SetTexture(levelTextTexture);
				levelTextSprite.SetCenter(0.5f, 0.5f);
				levelTextSprite.SetPosition(1.20f, 0.85f);
				levelTextSprite.SetPriority(980);
				
				Vector2	pos = new Vector2(1.26875f, 0.760f);
				for (int i = 0; i < 3; i++){
					levelSprite[i] = spriteLayer.CreateSprite();
					levelSprite[i].SetTexture(numberTexture);
					levelSprite[i].SetCenter(0.5f, 0.5f);
					levelSprite[i].SetPosition(pos);
					levelSprite[i].SetPriority(980);
					levelSprite[i].SetFrame(9, PuzzleScene.AXIS_X);
					
					pos.X -= 0.055f;
				}
			}
			
			// アタックは消去キューブ数以外の初期化
			if (pritalorPlayer.gameMode == 1){
				cubesTextSprite = spriteLayer.CreateSprite();
				cubesTextSprite.SetTexture(cubesTextTexture);
				cubesTextSprite.SetCenter(0.5f, 0.5f);
				cubesTextSprite.SetPosition(1.20f, 0.85f);
				cubesTextSprite.SetPriority(980);
				
				
				Vector2	pos = new Vector2(1.31f, 0.760f);
				for (int i = 0; i < 5; i++){
					cubesSprite[i] = spriteLayer.CreateSprite();
					cubesSprite[i].SetTexture(numberTexture);
					cubesSprite[i].SetCenter(0.5f, 0.5f);
					cubesSprite[i].SetPosition(pos);
					cubesSprite[i].SetPriority(980);
					cubesSprite[i].SetFrame(9, PuzzleScene.AXIS_X);
					
					pos.X -= 0.055f;
				}

				timeBordSprite = spriteLayer.CreateSprite();
				timeBordSprite.SetTexture(timeBordTexture);
				timeBordSprite.SetCenter(0.5f, 0.5f);
				timeBordSprite.SetPosition(-0.15f, -0.85f);
				timeBordSprite.SetPriority(800);
				
				// Timer digits use the timer sheet and a wider step of 0.125, giving x = 0.185,
				// 0.06 and -0.065.
				pos = new Vector2(0.185f, -0.93f);
				for (int i = 0; i < 3; i++){
					timerSprite[i] = spriteLayer.CreateSprite();
					timerSprite[i].SetTexture(timerNumberTexture);
					timerSprite[i].SetCenter(0.5f, 0.5f);
					timerSprite[i].SetPosition(pos);
					timerSprite[i].SetPriority(980);
					timerSprite[i].SetFrame(9, PuzzleScene.AXIS_X);
					
					pos.X -= 0.125f;
				}
			}
			
			// パズルは特別
			if (pritalorPlayer.gameMode == 4 || pritalorPlayer.gameMode == 5){
				numberTextSprite = spriteLayer.CreateSprite();
				numberTextSprite.SetTexture(numberTextTexture);
				numberTextSprite.SetCenter(0.5f, 0.5f);
				numberTextSprite.SetPosition(1.20f, 0.85f);
				numberTextSprite.SetPriority(980);
				
				// Each puzzle row has two digits 0.0425 apart.
				Vector2	pos = new Vector2(1.20f, 0.760f);
				for (int i = 0; i < 2; i++){
					numberSprite[i] = spriteLayer.CreateSprite();
					numberSprite[i].SetTexture(numberTexture);
					numberSprite[i].SetCenter(0.5f, 0.5f);
					numberSprite[i].SetPosition(pos);
					numberSprite[i].SetPriority(980);
					numberSprite[i].SetFrame(9, PuzzleScene.AXIS_X);
					
					pos.X -= 0.0425f;
				}

				turnTextSprite = spriteLayer.CreateSprite();
				turnTextSprite.SetTexture(turnTextTexture);
				turnTextSprite.SetCenter(0.5f, 0.5f);
				turnTextSprite.SetPosition(-1.30f, 0.85f);
				turnTextSprite.SetPriority(980);
				
				pos = new Vector2(-1.30f, 0.760f);
				for (int i = 0; i < 2; i++){
					turnSprite[i] = spriteLayer.CreateSprite();
					turnSprite[i].SetTexture(numberTexture);
					turnSprite[i].SetCenter(0.5f, 0.5f);
					turnSprite[i].SetPosition(pos);
					turnSprite[i].SetPriority(980);
					turnSprite[i].SetFrame(9, PuzzleScene.AXIS_X);
					
					pos.X -= 0.0425f;
				}

				limitTextSprite = spriteLayer.CreateSprite();
				limitTextSprite.SetTexture(limitTextTexture);
				limitTextSprite.SetCenter(0.5f, 0.5f);
				limitTextSprite.SetPosition(-1.30f, 0.65f);
				limitTextSprite.SetPriority(980);
				
				pos = new Vector2(-1.30f, 0.56f);
				for (int i = 0; i < 2; i++){
					limitSprite[i] = spriteLayer.CreateSprite();
					limitSprite[i].SetTexture(numberTexture);
					limitSprite[i].SetCenter(0.5f, 0.5f);
					limitSprite[i].SetPosition(pos);
					limitSprite[i].SetPriority(980);
					limitSprite[i].SetFrame(9, PuzzleScene.AXIS_X);
					
					pos.X -= 0.0425f;
				}

				restBordSprite = spriteLayer.CreateSprite();
				restBordSprite.SetTexture(restBordTexture);
				restBordSprite.SetCenter(0.5f, 0.5f);
				restBordSprite.SetPosition(-0.15f, -0.85f);
				restBordSprite.SetPriority(800);

				pos = new Vector2(0.12f, -0.915f);
				for (int i = 0; i < 2; i++){
					restSprite[i] = spriteLayer.CreateSprite();
					restSprite[i].SetTexture(timerNumberTexture);
					restSprite[i].SetCenter(0.5f, 0.5f);
					restSprite[i].SetPosition(pos);
					restSprite[i].SetPriority(980);
					restSprite[i].SetFrame(9, PuzzleScene.AXIS_X);
					
					pos.X -= 0.125f;
				}
			}
		}

		/// <summary>
		/// Rewrites every HUD digit each frame from pritalorPlayer. Each value is clamped to what
		/// its row can show, and positions past the value's digit count get frame 0, so numbers are
		/// zero-padded: a score of 1234 shows as 000001234. Every digit sprite in the row is also
		/// set to STATUS_DISP on each call.
		/// </summary>
		private void DispScore()
		{
			int		num;
			int		digitNum;
			int		i;
		
			if (pritalorPlayer.gameMode == 1 || pritalorPlayer.gameMode == 2){
				num = pritalorPlayer.gameScore;
				// Nine digit sprites cap the score at 999999999.
				if (num > 999999999){
					num = 999999999;
				}
				digitNum = MathUtil.GetDigitNum((uint)num);
				for (i = 0; i < 9; i++){
					if (i < digitNum){
						scoreSprite[i].SetFrame(MathUtil.GetDigit((uint)num, i), PuzzleScene.AXIS_X);
						scoreSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					else{
						scoreSprite[i].SetFrame(0, PuzzleScene.AXIS_X);
						scoreSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
				}
				if (pritalorPlayer.gameMode == 4 || pritalorPlayer.gameMode == 5){
					num = pritalorPlayer.puzzleInfo[pritalorPlayer.puzzleNumber].param[0];
				}
				else{
					// In modes 1 and 2 the second row shows pritalorPlayer.hiScore, with the same
					// cap and padding.
					num = pritalorPlayer.hiScore;
				}
				if (num > 999999999){
					num = 999999999;
				}
				digitNum = MathUtil.GetDigitNum((uint)num);
				for (i = 0; i < 9; i++){
					if (i < digitNum){
						hiScoreSprite[i].SetFrame(MathUtil.GetDigit((uint)num, i), PuzzleScene.AXIS_X);
						hiScoreSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					else{
						hiScoreSprite[i].SetFrame(0, PuzzleScene.AXIS_X);
						hiScoreSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
				}
			}
			
			// エンドレスはハイスコア以外の初期化
			if (pritalorPlayer.gameMode == 2){
				// The level is shown in three digits and capped at 999.
				num = pritalorPlayer.gameLevel;
				if (num > 999){
					num = 999;
				}
				digitNum = MathUtil.GetDigitNum((uint)num);
				for (i = 0; i < 3; i++){
					if (i < digitNum){
						levelSprite[i].SetFrame(MathUtil.GetDigit((uint)num, i), PuzzleScene.AXIS_X);
						levelSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					else{
						levelSprite[i].SetFrame(0, PuzzleScene.AXIS_X);
						levelSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
				}
			}
			
			// アタックは消去キューブ数以外の初期化
			if (pritalorPlayer.gameMode == 1){
				num = pritalorPlayer.deleteCube;
				if (num > 99999){
					num = 99999;
				}
				digitNum = MathUtil.GetDigitNum((uint)num);
				for (i = 0; i < 5; i++){
					if (i < digitNum){
						cubesSprite[i].SetFrame(MathUtil.GetDigit((uint)num, i), PuzzleScene.AXIS_X);
						cubesSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					else{
						cubesSprite[i].SetFrame(0, PuzzleScene.AXIS_X);
						cubesSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
				}

				// gameTime is truncated toward zero and floored at 0 before the unsigned cast; for
				// example, 45.7 gives 45, shown as 045. There is no upper cap, so values of 1000
				// or more do not fit the three sprites.
				int timer = (int)pritalorPlayer.gameTime;
				if (timer < 0){
					timer = 0;
				}
				digitNum = MathUtil.GetDigitNum((uint)timer);
				for (i = 0; i < 3; i++){
					if (i < digitNum){
						timerSprite[i].SetFrame(MathUtil.GetDigit((uint)timer, i), PuzzleScene.AXIS_X);
						timerSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					else{
						timerSprite[i].SetFrame(0, PuzzleScene.AXIS_X);
						timerSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					// At 30 or below the digits take a red tint (green and blue at 0.25); above 30
					// they are white.
					if (timer > 30){
						timerSprite[i].SetColor(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
					}
					else{
						timerSprite[i].SetColor(new Vector4(1.0f, 0.25f, 0.25f, 1.0f));
					}
				}
				timeBordSprite.SetStatus(Sprite.STATUS_DISP);
			}
			
			
			// パズル
			if (pritalorPlayer.gameMode == 4 || pritalorPlayer.gameMode == 5){
				// Puzzle numbers are shown starting from 1: puzzleNumber 0 appears as 01.
				num = pritalorPlayer.puzzleNumber + 1;
				if (num > 99){
					num = 99;
				}
				digitNum = MathUtil.GetDigitNum((uint)num);
				for (i = 0; i < 2; i++){
					if (i < digitNum){
						numberSprite[i].SetFrame(MathUtil.GetDigit((uint)num, i), PuzzleScene.AXIS_X);
						numberSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					else{
						numberSprite[i].SetFrame(0, PuzzleScene.AXIS_X);
						numberSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
				}
				
				// Turns used so far, taken from rotationCounter and capped at 99.
				num = pritalorPlayer.rotationCounter;
				if (num > 99){
					num = 99;
				}
				digitNum = MathUtil.GetDigitNum((uint)num);
				for (i = 0; i < 2; i++){
					if (i < digitNum){
						turnSprite[i].SetFrame(MathUtil.GetDigit((uint)num, i), PuzzleScene.AXIS_X);
						turnSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					else{
						turnSprite[i].SetFrame(0, PuzzleScene.AXIS_X);
						turnSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
				}
				
				// param[3] of the current puzzle is shown as the limit and also sets the remaining
				// count below.
				num = pritalorPlayer.puzzleInfo[pritalorPlayer.puzzleNumber].param[3];
				if (num > 99){
					num = 99;
				}
				digitNum = MathUtil.GetDigitNum((uint)num);
				for (i = 0; i < 2; i++){
					if (i < digitNum){
						limitSprite[i].SetFrame(MathUtil.GetDigit((uint)num, i), PuzzleScene.AXIS_X);
						limitSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					else{
						limitSprite[i].SetFrame(0, PuzzleScene.AXIS_X);
						limitSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
				}
				
				// Remaining turns are the limit minus turns used, floored at 0. A limit of 10 with
				// 8 used gives 02, tinted red because it is 3 or fewer.
				num = pritalorPlayer.puzzleInfo[pritalorPlayer.puzzleNumber].param[3] - pritalorPlayer.rotationCounter;
				if (num < 0){
					num = 0;
				}
				digitNum = MathUtil.GetDigitNum((uint)num);
				for (i = 0; i < 2; i++){
					if (i < digitNum){
						restSprite[i].SetFrame(MathUtil.GetDigit((uint)num, i), PuzzleScene.AXIS_X);
						restSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					else{
						restSprite[i].SetFrame(0, PuzzleScene.AXIS_X);
						restSprite[i].SetStatus(Sprite.STATUS_DISP);
					}
					if (num > 3){
						restSprite[i].SetColor(new Vector4(1.0f, 1.0f, 1.0f, 1.0f));
					}
					else{
						restSprite[i].SetColor(new Vector4(1.0f, 0.25f, 0.25f, 1.0f));
					}
				}
			}
		}
		
		/// <summary>
		/// Runs on each frame the task is active: HUD digits first, then message animation.
		/// </summary>
		private void InfoDisplayMain(Task task)
		{
			DispScore();
			DispInfo();
		}
	}
}
