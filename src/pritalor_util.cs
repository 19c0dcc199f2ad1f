/*
 * Provides a grid cursor, digit helpers, a static sound layer and a message dialog that is kept
 * one at a time. CursorSelector keeps a byte map with an extra marker row and column, and
 * CheckCursor walks the selection across it, skipping, wrapping or stopping according to the
 * marker bytes it meets. Sound wraps the PlayStation audio classes: effects are loaded as one
 * named set, while music is loaded into numbered slots and played through a single shared player
 * whose slot is recorded in musicSlot, with fades advanced by calling Update every frame. Dialog
 * shows an OK message box and reports it as shown until its button is pressed.
 */
using System;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.Core.Audio;


namespace Pritalor
{
	class CursorSelector
	{

		//-----------------------
		// 定数
		//-----------------------
		public const byte CURSOR_SKIP = 253;
		/// <summary>
		/// Marker bytes read by CheckCursor: a SKIP cell is passed over, a LOOP cell wraps the walk
		/// to the other edge, and an END cell cancels the move and restores the old position; any
		/// other value is a cell the cursor may land on.
		/// </summary>
		public const byte CURSOR_LOOP = 254;
		public const byte CURSOR_END = 255;

		/// <summary>
		/// Bits for reversFlag: H swaps the meaning of the left and right inputs in CheckCursor, V
		/// swaps up and down.
		/// </summary>
		public const int REVERS_H = 0x00000001;
		public const int REVERS_V = 0x00000002;

		//-----------------------
		// インスタンス変数
		//-----------------------
		private byte[] cursorMap;
		private uint reversFlag;
		/// <summary>
		/// cursorMax holds the largest index, which is the marker row and column, not the count of
		/// selectable cells: InitCursorMap(3, 2) gives selectable rows 0 to 2 and columns 0 to 1.
		/// </summary>
		public Cursor cursorSel = default(Cursor);
		public Cursor cursorMax = default(Cursor);

		//-----------------------
		// コンストラクタ
		//-----------------------	
		public CursorSelector()
		{
			 cursorSel.row = 0;
			 cursorSel.col = 0;
			 cursorMax.row = 0;
			 cursorMax.col = 0;
			 reversFlag = 0;
			 cursorMap = null;
		}

		//-----------------------
		// デストラクタ
		//-----------------------		
		~CursorSelector()
		{
		}

		//-----------------------
		// @brief   カーソルマップを設定
		// @param   row_max 行の最大値
		// @param   col_max 列の最大値
		//-----------------------
		public void InitCursorMap(int row_max, int col_max, bool row_loop = true, bool col_loop = true)
		{
			cursorMax.row = row_max;
			cursorMax.col = col_max;

			// The map is column-major with a stride of cursorMax.row + 1, so index = row + col *
			// (row_max + 1). Example: row_max 2 and col_max 3 give 12 bytes, with cells 2, 5 and 8
			// holding the row marker and cells 9 to 11 the column marker.
			cursorMap = new byte[(row_max + 1) * (col_max + 1)];

			byte row_fnc;
			if(row_loop == true)	row_fnc = CURSOR_LOOP;
			else					row_fnc = CURSOR_END;

			byte col_fnc;
			if(col_loop == true)	col_fnc = CURSOR_LOOP;
			else					col_fnc = CURSOR_END;


			// Clears each selectable cell to 0 and puts the row marker at row row_max of each of
			// the first col_max columns; the second loop then fills the whole marker column,
			// including its corner, with the column marker.
			for(int i=0; i<cursorMax.col; i++ )
			{
				int j;
				for(j=0; j<cursorMax.row; j++)
				{
					SetCursorMap(j, i, 0x00);
				}
				SetCursorMap(j, i, row_fnc);
			}
			for(int i=0; i<= cursorMax.row; i++)
			{
				SetCursorMap(i, cursorMax.col, col_fnc);
			}
		}

		//-----------------------
		// @brief   カーソルの現在位置を設定
		// @param   row 行
		// @param   col 列
		//-----------------------
		public void SetCursor(int row, int col)
		{
			cursorSel.row = row;
			cursorSel.col = col;
		}

		public void SetCursor(Cursor cursor)
		{
			cursorSel.row = cursor.row;
			cursorSel.col = cursor.col;
		}
	
		//-----------------------
		// @brief   カーソルの現在位置を取得
		// @return  Cursor
		//-----------------------
		public Cursor GetCursor()
		{
			return cursorSel;
		}

		//-----------------------
		// @brief   カーソルマップの現在位置に値を設定
		// @param   map_chr 設定値
		//-----------------------
		public void SetCursorMap(byte map_chr)
		{
			int n = cursorSel.row + cursorSel.col * (cursorMax.row + 1);

			cursorMap[n] = map_chr;
		}

		//-----------------------
		// @brief   カーソルマップの列全体を設定
		// @param   col 列
		// @param   row_chr 行の表示を行う配列
		//------------------
		public void SetCursorMap(int col, byte[] row_chr)
		{
			// Copies at most cursorMax.row bytes into column col from row 0, and stops right after
			// writing a LOOP or END byte, so a column can be ended early; otherwise the column's
			// marker cell keeps its value.
			int col_n = col * (cursorMax.row + 1);
			for(int i=0; i<cursorMax.row; i++)
			{
				cursorMap[col_n + i] = row_chr[i];
				if(row_chr[i] == CURSOR_LOOP || row_chr[i] == CURSOR_END)
				{
					break;
				}
			}
		}

		//-----------------------
		// @brief   カーソルマップの指定位置に値を設定
		// @param   map_chr 設定値
		//-----------------------
		public void SetCursorMap(int row, int col, byte map_chr)
		{
			int n = row + col * (cursorMax.row + 1);

			cursorMap[n] = map_chr;
		}

		//-----------------------
		// @brief   カーソルマップの全域を初期化
		// @param   map_chr 設定値
		//-----------------------
		public void ClearCursorMap(byte map_chr=0x00)
		{
			// Only selectable cells are filled; the marker row and column keep what InitCursorMap
			// set.
			for(int i = 0; i < cursorMax.col; i++ )
			{
				for(int j = 0; j < cursorMax.row; j++)
				{
					SetCursorMap(j, i, map_chr);
				}
			}
		}

		//-----------------------
		// @brief   カーソルマップの現在位置の値を取得
		// @return  マップの値
		//-----------------------
		public byte GetCursorMap()
		{
			int n = cursorSel.row + cursorSel.col * (cursorMax.row + 1);

			return cursorMap[n];
		}

		//-----------------------
		// @brief   カーソルマップの指定位置の値を取得
		// @return  マップの値
		//-----------------------
		public byte GetCursorMap(int row, int col)
		{
			int n = row + col * (cursorMax.row + 1);

			return cursorMap[n];
		}

		//-----------------------
		// @brief   カーソルチェック
		// @param   u,d,l,r 上下左右の入力
		// @return  true=移動した false=移動しない
		//-----------------------
		public bool CheckCursor(bool u, bool d, bool l, bool r)
		{
			bool c_u = false;
			bool c_d = false;
			bool c_l = false;
			bool c_r = false;

			// Inputs are first mapped through the reverse flags. Vertical movement is tried before
			// horizontal, and each vertical branch returns from inside its loop, so when both
			// kinds are pressed only the vertical one applies; up wins over down, and left over
			// right.
			if(u == true)
			{
				if((reversFlag & REVERS_V) != 0)	c_d = true;
				else								c_u = true;
			}
			if(d == true)
			{
				if((reversFlag & REVERS_V) != 0)	c_u = true;
				else								c_d = true;
			}
			if(l == true)
			{
				if((reversFlag & REVERS_H) != 0)	c_r = true;
				else								c_l = true;
			}
			if(r == true)
			{
				if((reversFlag & REVERS_H) != 0)	c_l = true;
				else								c_r = true;
			}

			if(c_u == true)
			{
				// Up steps col down; going below 0 lands on the marker column at cursorMax.col,
				// where a LOOP byte lets the next step continue from cursorMax.col - 1 and an END
				// byte restores the saved column and reports no move. Example: col_max 3, col 0,
				// looping on: 0 goes to 3 (LOOP), then 2, returning true if that cell is 0.
				int p = cursorSel.col;
				while(true)
				{
					cursorSel.col--;
					if(cursorSel.col < 0)	cursorSel.col = cursorMax.col;

					byte b = GetCursorMap(cursorSel.row, cursorSel.col);
					switch(b)
					{
					case CURSOR_SKIP:
					break;

					case CURSOR_LOOP:
					break;

					case CURSOR_END:
						cursorSel.col = p;
						return false;

					default:
						return true;
					}
				}
			}
			else if(c_d == true)
			{
				// Down has no bounds check of its own: stepping onto the marker column at
				// cursorMax.col reads its LOOP byte, which sets col to -1 so the next increment
				// restarts at 0.
				int p = cursorSel.col;
				while(true)
				{
					cursorSel.col++;
					byte b = GetCursorMap(cursorSel.row, cursorSel.col);
					switch(b)
					{
					case CURSOR_SKIP:
					break;

					case CURSOR_LOOP:
						cursorSel.col = -1;
					break;

					case CURSOR_END:
						cursorSel.col = p;
						return false;

					default:
						return true;
					}
				}
			}
			// Left and right repeat the same walks along the row index, with the marker row at
			// cursorMax.row doing the wrapping or stopping.
			if(c_l == true)
			{
				int p = cursorSel.row;
				while(true)
				{
					cursorSel.row--;
					if(cursorSel.row < 0)	cursorSel.row = cursorMax.row;

					byte b = GetCursorMap(cursorSel.row, cursorSel.col);
					switch(b)
					{
					case CURSOR_SKIP:
					break;

					case CURSOR_LOOP:
					break;

					case CURSOR_END:
						cursorSel.row = p;
						return false;

					default:
						return true;
					}
				}
			}
			else if(c_r == true)
			{
				int p = cursorSel.row;
				while(true)
				{
					cursorSel.row++;

					byte b = GetCursorMap(cursorSel.row, cursorSel.col);
					switch(b)
					{
					case CURSOR_SKIP:
						break;

					case CURSOR_LOOP:
						cursorSel.row = -1;
					break;

					case CURSOR_END:
						cursorSel.row = p;
						return false;

					default:
						return true;
					}
				}
			}
			// Reached only when no direction was requested.
			return false;
		}

		//-----------------------
		// @brief   ひっくり返す向きに設定
		// @param   flag ひっくり返す向き
		//-----------------------
		public void SetRevers(uint flag=0xFFFFFFFF)
		{
			// With no argument every bit is set, reversing both axes; UnSetRevers clears the given
			// bits the same way.
			reversFlag |= flag;
		}

		//-----------------------
		// @brief   ひっくり返す向きを解除
		// @param   flag ひっくり返す向き
		//-----------------------
		public void UnSetRevers(uint flag=0xFFFFFFFF)
		{
			reversFlag &= ~flag;
		}



	}


	//------------------------------
	// 数学関連
	//------------------------------	
	class MathUtil
	{
		public static int GetDigitNum(uint num)
		{
			// Index i holds 10^i except index 0, which is 0 so that a num of 0 still counts as one
			// digit. The loop stops at the first entry above num: 345 passes 0, 10 and 100, fails
			// at 1000, and returns 3. Clamping to 999999999 keeps i at most 9, inside the table,
			// so larger values report 9 digits.
			uint[] n10 = {  0U,  10U,  100U,  1000U,  10000U,  100000U,  1000000U,  10000000U,  100000000U,  1000000000U };

			if (num > 999999999) num = 999999999;

			int i = 0;
			for (; num >= n10[i]; i++)
			{}
			return i;
		}

		public static int GetDigit(uint num, int digit)
		{
			// Digit 0 is the ones place: num 4567 with digit 2 gives 4567 % 1000 = 567, then 567 /
			// 100 = 5. Values are clamped to nine digits, and a digit above 8 returns 0 because
			// n10[digit + 1] would fall outside the table.
			uint[] n10 = {   1U,   10U,   100U,   1000U,   10000U,   100000U,   1000000U,   10000000U,   100000000U,   1000000000U };

			if (num > 999999999) num = 999999999;
			if (digit > 8) return 0;

			num %= n10[digit+1];
			num /= n10[digit];

			return (int)num;
		}
	}

	//------------------------------
	// サウンド関連	
	//------------------------------	
	public static class Sound
	{
		//-----------------------
		// 定数
		//-----------------------	
		private const int MAX_SOUND = 10;

		//-----------------------
		// 変数
		//-----------------------			
		private static double syncTimer;
		private static float soundVol;
		private static string[] soundList;
		private static System.Collections.Generic.Dictionary <string, Sce.PlayStation.Core.Audio.Sound> soundData;
		private static System.Collections.Generic.Dictionary <string, SoundPlayer> soundPlayer;

		/// <summary>
		/// Slots 0 to MAX_SOUND - 1 each hold one loaded Bgm; musicSlot is the slot whose Bgm
		/// created musicPlayer, or -1 when there is no player.
		/// </summary>
		private static Bgm[] musicData = new Bgm[MAX_SOUND];
		private static float musicVol;
		private static int musicSlot;
		private static float musicFadeTime;
		private static float musicFadeVol;
		private static BgmPlayer musicPlayer;

		//-----------------------
		// @brief	初期化
		// @return  true=成功、false=失敗
		//-----------------------			
		public static bool Init()
		{
			// Init has to run before the music calls: without it musicSlot would start at 0, which
			// PlayMusic and StopMusic read as slot 0 already owning a player.
			soundVol = 1.0f;
			musicVol = 1.0f;
			musicSlot = -1;
			musicFadeTime = 0.0f;
			musicPlayer = null;

			return true;
		}

		//-----------------------
		// @brief	Release
		//-----------------------			
		public static void Finalize()
		{}


		//-----------------------
		// @brief	サウンドを更新
		//-----------------------
		public static void Update()
		{
			// A positive musicFadeTime marks a fade in progress; it is cleared when the target is
			// reached, when the music stops, or when PlayMusic runs.
			if(musicFadeTime > 0)
			{
				if(musicPlayer != null)
				{
					float vol = musicPlayer.Volume;
					// This moves the volume one per-frame step toward musicFadeVol each update. A
					// fade to zero ends once the volume would go below zero: it is pinned to 0 and
					// the player is stopped and disposed. Any other fade ends on its volume.
					float step = 1.0f/Environ.GetFramePerSec(musicFadeTime);
					vol += (vol < musicFadeVol) ? step : -step;
					{
						if(vol < 0)
						{	
							musicPlayer.Volume = 0;
							// StopMusic(0.0f) stops and disposes the player, sets musicSlot to -1
							// and clears musicFadeTime, which ends the fade.
							StopMusic(0.0f);
						}
						else if(musicFadeVol > 0 && Math.Abs(vol - musicFadeVol) < step)
						{
							musicPlayer.Volume = musicFadeVol;
							musicFadeTime = 0;
						}
						else
						{
							musicPlayer.Volume = vol;
						}
					}
				}

			}
		}

		//-----------------------
		// @brief	出力モード設定
		// @param	mode(STEREO or MONO)
		//-----------------------			
		public static void SetOutputMode(int mode)
		{}

		//-----------------------
		// @brief	出力モード取得
		// @return	mode(STEREO or MONO)
		//-----------------------			
		public static int GetOutputMode()
		{
			return 0;
		}

		//-----------------------
		// @brief	サウンドバス読み込み
		// @param	バスファイル名
		// @return  true=成功、false=失敗
		//-----------------------				
		public static bool LoadBus(string name)
		{
			return true;
		}

		//-----------------------
		// @brief	サウンドバス解放
		//-----------------------			
		public static void ReleaseBus()
		{}

		//-----------------------
		// @brief	バスセットアップ
		// @param	バスIndex
		//-----------------------		
		public static void BusSetup(int bus)
		{}

		//-----------------------
		// @brief	バスセットアップ
		// @param	バス名
		//-----------------------		
		public static void BusSetup(string name)
		{}


		//-----------------------
		// @brief	サウンドトランポートをバスに接続する
		// @param	SETされるID(basid+Index,sfxid-Index,musicid-Index)
		// @param	SETされるバスIndex
		// @param	IDのIndex
		//-----------------------		
		public static void SetBus(int id, int bus, int index=0)
		{}

		public static void SetBusLevel(int id, int index, int level=0)
		{}


		//-----------------------
		// @brief   サウンドを読み込む
		// @param	サウンドスロット
		// @param	読み込むサウンドのリスト
		// @return  true=成功、false=失敗
		//-----------------------		
		public static bool LoadSound(int slot, string[] list)
		{
			// Only one effect set is kept, so the previous set's players and sounds are disposed
			// first. Each name loads /Application/data/sound/<name>.wav and gets one SoundPlayer,
			// and its position in list is the id used by the int overloads below. A duplicate name
			// makes Dictionary.Add throw.
			ReleaseSound(slot);	// 解放
			soundList = list;
			soundData = new System.Collections.Generic.Dictionary <string, Sce.PlayStation.Core.Audio.Sound>();
			soundPlayer = new System.Collections.Generic.Dictionary <string, SoundPlayer>();

			for (int i = 0; i < list.GetLength(0); i++)
			{
				string name = list[i];
				string filepath = "/Application/data/sound/" + name + ".wav";

				Sce.PlayStation.Core.Audio.Sound sound = new Sce.PlayStation.Core.Audio.Sound(filepath);
				
				soundData.Add(name, sound);
				soundPlayer.Add(name, sound.CreatePlayer());
			}
	
			return true;
		}

		//-----------------------
		// @brief	サウンドを解放
		// @param	サウンドスロット
		//-----------------------			
		public static void ReleaseSound(int slot)
		{
			// soundList doubles as the loaded flag; players are disposed before the sounds they
			// were created from.
			if(soundList != null)
			{
				foreach(SoundPlayer player in soundPlayer.Values)
				{
					player.Dispose();
				}

				foreach(Sce.PlayStation.Core.Audio.Sound data in soundData.Values)
				{
					data.Dispose();
				}
				soundList = null;
				soundData = null;
				soundPlayer = null;
			}
		}

		//-----------------------
		// @brief   サウンドを再生
		// @param	サウンドスロット
		// @param	サウンド名
		//-----------------------			
		public static int PlaySound(int slot, string name)
		{
			// Returns the name's index in the loaded list, or -1 when the name is not in it and
			// nothing plays. Before LoadSound, soundList is null and Array.IndexOf throws.
			int id = Array.IndexOf(soundList, name);
			if(id >= 0)
			{
				SoundPlayer pl = soundPlayer[name];
				pl.Play();
			}
				
			return id;
		}
		public static int PlaySound(int slot, int bank, int req)
		{	
			return 0;
		}

		//-----------------------
		// @brief   サウンドを停止
		// @param	サウンドID
		// @param	フェードアウト時間(無ければ指定しなくてOK)
		//-----------------------			
		public static void StopSound(int id, float time=0.0f)
		{
			// id must be a valid index into the loaded list; the name overloads check this through
			// Array.IndexOf and do nothing for names that are not in it.
			SoundPlayer pl = soundPlayer[soundList[id]];
			pl.Stop();
		}
		public static void StopSound(string name, float time=0.0f)
		{
			int id = Array.IndexOf(soundList, name);
			if(id >= 0)
			{
				StopSound(id, time);
			}
		}

		//-----------------------
		// @brief   サウンドのポーズ
		// @param	サウンドID
		// @param	ポーズする場合は true:しない場合は false
		//-----------------------			
		public static void PauseSound(int id, bool pause=true)
		{
			SoundPlayer pl = soundPlayer[soundList[id]];
			if(pause == true)
			{
				pl.Stop();
			}
			else
			{
				pl.Play();
			}
		}
		public static void PauseSound(string name, bool pause=true)
		{
			int id = Array.IndexOf(soundList, name);
			if(id >= 0)
			{
				PauseSound(id, pause);
			}
		}


		//-----------------------
		// @brief   サウンドの音量調整
		// @param	サウンドID
		// @param	0.0 ～ 1.0
		//-----------------------			
		public static void SetSoundVolume(int id, float vol)
		{
			SoundPlayer pl = soundPlayer[soundList[id]];
			pl.Volume = vol;
		}
		public static void SetSoundVolume(string name, float vol)
		{
			int id = Array.IndexOf(soundList, name);
			if(id >= 0)
			{
				SetSoundVolume(id, vol);
			}
		}
		public static void SetSoundVolume(float vol)
		{
			// Applies to every player in the set loaded at this moment; a set loaded later is not
			// affected.
			foreach(SoundPlayer pl in soundPlayer.Values)
			{
				pl.Volume = vol;
			}
		}
		public static float GetSoundVolume()
		{
			return 1.0f;
		}


		//-----------------------
		// @brief   サウンドのループを再生するか
		// @param	サウンドID
		// @param	ループを行う場合は true:行わない場合は false
		//-----------------------			
		public static void SetSoundLoop(int id, bool loop)
		{
			SoundPlayer pl = soundPlayer[soundList[id]];
			pl.Loop = loop;
		}
		public static void SetSoundLoop(string name, bool loop)
		{
			int id = Array.IndexOf(soundList, name);
			if(id >= 0)
			{
				SetSoundLoop(id, loop);
			}
		}
		public static void SetSoundLoop(bool loop)
		{
			foreach(SoundPlayer pl in soundPlayer.Values)
			{
				pl.Loop = loop;
			}
		}

		//-----------------------
		// @brief   サウンドの左右パン設定
		// @param	サウンドID
		// @param	0.0 ～ 1.0 随時更新してOK
		//-----------------------			
		public static void SetSoundPan(int id, float pan)
		{
		}

		//-----------------------
		// @brief   サウンドの音量フェード
		// @param	サウンドID
		// @param	目標の音量
		// @param	フェードにかける時間(秒)
		//-----------------------			
		public static void FadeSound(int id, float vol, float time)
		{
		}
		public static void FadeSound(string name, float vol, float time)
		{
		}


		//-----------------------
		// @brief   BGMを読み込む
		// @param	ミュージックスロット
		// @param	ファイル名
		// @param	読み込んだBGMが再生中は止めない場合(TRUEだと止める)
		// @return  true=成功、false=失敗
		//-----------------------		
		public static bool LoadMusic(int slot, string name, bool isExclusive=false)
		{
			// Any Bgm already in the slot is released first, and stopped if it is the current one.
			// slot must be within 0 to MAX_SOUND - 1.
			ReleaseMusic(slot);

			string filepath = "/Application/data/" + name + ".mp3";
			musicData[slot] = new Bgm(filepath);
	
			return true;
		}

		public static bool IsLoadMusic(int slot)
		{
			if(musicData[slot] == null)	return false;

			return true;	
		}

		public static bool IsPlayMusic(int slot)
		{
			// True whenever this slot owns the shared player, which includes paused and fading
			// music.
			if(IsLoadMusic(slot) == true && musicSlot == slot)	return true;

			return false;
		}

		//-----------------------
		// @brief	BGMを再生
		// @param	ミュージックスロット
		// @return  再生したスロットの番号
		//----------------------			
		public static int PlayMusic(int slot)
		{
			// Switching slots stops the current music at once. When the slot is already current,
			// its existing player is reused and Play is called on it again; otherwise a new player
			// is created, so the slot must have been loaded.
			if(musicSlot != -1 && musicSlot != slot)
			{
				StopMusic(0.0f);
			}

			if(musicSlot == -1)
			{
				musicPlayer = musicData[slot].CreatePlayer();
				musicSlot = slot;
			}
			musicPlayer.Play();

			// Playing cancels any fade in progress and restores the music volume setting.
			musicFadeTime = 0;
			musicPlayer.Volume =  musicVol;
	
			return slot;
		}


		//-----------------------
		// @brief   ミュージックを解放
		// @param	ミュージックの Index
		//-----------------------			
		public static void ReleaseMusic(int slot)
		{
			// The player is disposed before the Bgm it came from.
			if(musicSlot == slot)
			{
				StopMusic(0.0f);
			}

			if(musicData[slot] != null)
			{
				musicData[slot].Dispose();
				musicData[slot] = null;
			}
		}

		//-----------------------
		// @brief   BGMを停止
		// @param	ミュージックID
		// @param	フェードアウト時間(指定しなければマックススピード)
		//-----------------------			
		public static void StopMusic(int slot, float time=0.0f)
		{
			if(IsPlayMusic(slot) == true)
			{
				// A positive time only starts a fade to 0; Update then stops and disposes the
				// player once the volume drops below zero. Otherwise the stop is immediate.
				// Nothing happens if slot is not the current one.
				if(time > 0.0f)
				{
					musicFadeVol = 0;
					musicFadeTime = time;
				}
				else
				{
					musicPlayer.Stop();
					musicPlayer.Dispose();
					musicPlayer = null;
	
					musicSlot = -1;
					musicFadeTime = 0;
				}
			}
		}

		public static void StopMusic(float time=0.0f)
		{
			// Acts like the slot overload but on whatever music is current.
			if(musicPlayer != null)
			{
				if(time > 0.0f)
				{
					musicFadeVol = 0;
					musicFadeTime = time;
				}
				else
				{
					musicPlayer.Stop();
					musicPlayer.Dispose();
					musicPlayer = null;

					musicSlot = -1;
					musicFadeTime = 0;
				}
			}
		}


		//-----------------------
		// @brief   BGMのポーズ
		// @param	ミュージックID
		// @param	ポーズする場合は true:しない場合は false
		//-----------------------			
		public static void PauseMusic(int slot, bool pause=true)
		{	
			if(IsPlayMusic(slot) == true)
			{
				if(pause == true)
				{
					musicPlayer.Pause();
				}
				else
				{
					musicPlayer.Resume();
				}
			}
		}

		//-----------------------
		// @brief   BGMの音量調整
		// @param	ミュージックID
		// @param	0.0 ～ 1.0
		//-----------------------			
		public static void SetMusicVolume(int slot, float vol)
		{
			// Changes only the live player's volume; musicVol is left unchanged, so the next
			// PlayMusic goes back to musicVol.
			if(IsPlayMusic(slot) == true)
			{
				musicPlayer.Volume = vol;
			}
		}

		public static void SetMusicVolume(float vol)
		{
			// Only stores the setting; it reaches the player on the next PlayMusic, not the music
			// already playing.
			musicVol = vol;
		}

		public static float GetMusicVolume()
		{
			return musicVol;
		}


		//-----------------------
		// @brief   BGMの音量フェード
		// @param	ミュージックID
		// @param	目標の音量
		// @param	フェードにかける時間(秒)
		//-----------------------			
		public static void FadeMusic(int slot, float vol, float time)
		{
			// The target and time are stored, so Update then fades the music from its volume to
			// the target, at the step that takes a full volume to zero in time seconds.
			if(IsPlayMusic(slot) == true)
			{
				musicFadeVol = vol;
				musicFadeTime = time;
			}
		}

		//-----------------------
		// @brief   BGMのループを再生するか
		// @param	ミュージックID
		// @param	ループを行う場合は true:行わない場合は false
		//-----------------------			
		public static void SetMusicloop(int slot, bool loop=true)
		{
			if(IsPlayMusic(slot) == true)
			{
				musicPlayer.Loop = loop;
			}
		}

		/// <summary>
		/// Uses musicPlayer directly, so music must be current; with musicSlot at -1 the player is
		/// null and this throws a NullReferenceException, as does GetMusicLoop.
		/// </summary>
		public static void SetMusicloop(bool loop=true)
		{
			musicPlayer.Loop = loop;
		}

		public static bool GetMusicLoop()
		{
			return musicPlayer.Loop;
		}
	}

	//------------------------------
	// @brief	ダイアログの表示	
	//------------------------------	
	class Dialog
	{
		static private bool messageDialogDisp = false;
		static private MessageDialog messageDialog;

		/// <summary>
		/// Any earlier dialog is disposed before the new one is shown, so only one is kept.
		/// messageDialogDisp stays true until the OK button raises ButtonPressed, which disposes
		/// the dialog in ButtonDownHandler.
		/// </summary>
		public static void SetDialog(string title, string message)
		{
			// メッセージ表示
			if(messageDialog != null)
			{
				messageDialog.Dispose();
			}
			messageDialog = MessageDialog.CreateAndShow(Sce.PlayStation.HighLevel.UI.MessageDialogStyle.Ok, title, message);
			messageDialog.ButtonPressed += new EventHandler<Sce.PlayStation.HighLevel.UI.MessageDialogButtonEventArgs>(ButtonDownHandler);
			messageDialogDisp = true;
		}

		public static bool IsDisp()
		{
			return messageDialogDisp;
		}

		private static void ButtonDownHandler(object sender, Sce.PlayStation.HighLevel.UI.MessageDialogButtonEventArgs e)
		{
			messageDialog.Dispose();
			messageDialog = null;
			messageDialogDisp = false;
		}
	}

}
