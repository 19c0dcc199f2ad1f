/*
 * Reads the pad state for one user and can turn a held button set into repeated presses. Every
 * query goes through Input.GetPadData, so all checks report nothing while Input has input
 * disabled. InitKeyRepeat creates a KeyRepeat that adds itself to Input's list. Input.Update then
 * calls its Update once per frame, and IsKeyRepeate reads the mask that Update left. Term, or a
 * second InitKeyRepeat, removes the handler from that list so it is no longer updated.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Pritalor
{
	public class PadInfo
	{
		// パッドボタン定義
		// キー処理
		public static GamePadButtons	KEY_UP = GamePadButtons.Up;
		public static GamePadButtons	KEY_DOWN = GamePadButtons.Down;
		public static GamePadButtons	KEY_LEFT = GamePadButtons.Left;
		public static GamePadButtons	KEY_RIGHT = GamePadButtons.Right;
		public static GamePadButtons	KEY_CROSS = GamePadButtons.Cross;
		public static GamePadButtons	KEY_CIRCLE = GamePadButtons.Circle;
		public static GamePadButtons	KEY_SQUARE = GamePadButtons.Square;
		public static GamePadButtons	KEY_TRIANGLE = GamePadButtons.Triangle;
		public static GamePadButtons	KEY_START = GamePadButtons.Start;
		public static GamePadButtons	KEY_SELECT = GamePadButtons.Select;
		public static GamePadButtons	KEY_L1 = GamePadButtons.L;
		public static GamePadButtons	KEY_R1 = GamePadButtons.R;
		/// <summary>
		/// These are plain public statics that IsEnter and IsBack read on each call, so reassigning
		/// them changes which button those checks use.
		/// </summary>
		public static GamePadButtons	KEY_BACK = GamePadButtons.Back;
		public static GamePadButtons	KEY_ENTER = GamePadButtons.Enter;

		/// <summary>
		/// デストラクタ
		/// </summary>
		~PadInfo()
		{
			Term();
		}
		
		/// <summary>
		/// 廃棄処理
		/// </summary>
		public void Term()
		{
			// キーリピート処理廃棄
			if (keyRepeat != null) {
				keyRepeat.Term();
			}
		}

		/// <summary>
		/// キーが押されているかチェックする
		/// </summary>
		/// <param name="button">キー</param>
		/// <returns>true：押されている　false：押されていない</returns>
		public bool IsPressed(GamePadButtons button)
		{
			// Buttons holds every button held this frame, so this stays true while the button is
			// down; a mask of several buttons is true if any one is held.
			return (Input.GetPadData().Buttons & button) != 0;
		}

		/// <summary>
		/// キーが押されていたらチェックする
		/// </summary>
		/// <param name="button">キー</param>
		/// <returns>true：押されている　false：押されていない</returns>
		public bool IsTrigger(GamePadButtons button)
		{
			// ButtonsDown has only the buttons newly pressed this frame, so this is true on one
			// frame per press.
			return (Input.GetPadData().ButtonsDown & button) != 0;
		}

		/// <summary>
		/// キーが離されたかチェックする
		/// </summary>
		/// <param name="button">キー</param>
		/// <returns>true：放された　false：放されていない</returns>
		public bool IsRelease(GamePadButtons button)
		{
			return (Input.GetPadData().ButtonsUp & button) != 0;
		}

		/// <summary>
		/// キーリピート情報クラス
		/// </summary>
		public class RepeatInfo
		{
			/// <summary>
			/// count is how many repeats a step fires before moving to the next step, and 0 means
			/// it never moves on; time is the seconds between repeats in that step.
			/// </summary>
			public int count;
			public float time;
			public RepeatInfo(int c, float t)
			{
				count = c;
				time = t;
			}
		}

		/// <summary>
		/// キーリピートを有効にしてキーリピート情報を初期化する
		/// </summary>
		/// <param name="buttons">リピートするボタン</param>
		/// <param name="repeat">リピートパターン</param>
		public void InitKeyRepeat(GamePadButtons buttons = (GamePadButtons.Up | GamePadButtons.Down | GamePadButtons.Left | GamePadButtons.Right), RepeatInfo[] repeat = null)
		{
			// A handler from an earlier call is removed from Input before the new one registers.
			Term();
			keyRepeat = new KeyRepeat(buttons, repeat);
		}

		/// <summary>
		/// キーリピート有効時のキー要求
		/// </summary>
		/// <param name="button">キー</param>
		/// <returns>true：キーあり　false：キーなし</returns>
		public bool IsKeyRepeate(GamePadButtons button)
		{
			if (keyRepeat == null || !Input.IsKeyEnable()) return false;
			return (keyRepeat.GetKeyRepeat() & button) != 0;
		}

		public bool IsEnter()
		{
			return IsTrigger(KEY_ENTER);
		}
		public bool IsBack()
		{
			return IsTrigger(KEY_BACK);
		}

		// PadInfoはキーリピート機能を持っています。
		// KeyRepeatは通常はnullで使いません。
		// InitKeyRepeat()で初期化すると使用可能になります。

		// キーリピート管理ハンドラ
		private KeyRepeat keyRepeat = null;

		/// <summary>
		/// キーリピート管理ハンドラ
		/// </summary>
		public class KeyRepeat
		{
			// リピートキー
			private GamePadButtons keyRepeatKey;
			// キーリピート
			private GamePadButtons keyRepeat;
			// 入力保存
			private GamePadButtons keyRepeatInput;
			// リピートのステップ
			private int keyRepeatStep;
			// リピートのカウント
			private int keyRepeatCount;
			// リピートのタイマー
			private float keyRepeatTimer;

			/// <summary>
			/// キーリピートパターン情報配列
			/// </summary>
			RepeatInfo[] DefaultKeyRepeat = new RepeatInfo[] {
				new RepeatInfo(1, 0.2f),
				new RepeatInfo(0, 0.1f)
			};

			// リピート情報
			RepeatInfo[] repeatInfo = null;

			internal KeyRepeat(GamePadButtons buttons, RepeatInfo[] repeat)
			{
				if (repeat == null) {
					// The default pattern fires one repeat 0.2 s after the press, then one every
					// 0.1 s while the same buttons stay held.
					repeatInfo = DefaultKeyRepeat;
				} else {
					repeatInfo = repeat;
				}
				keyRepeatKey = buttons;
				keyRepeat = 0;
				keyRepeatInput = 0;
				keyRepeatStep = 0;
				keyRepeatCount = 0;
				keyRepeatTimer = 0;
				Input.AddKeyRepeat(this);
			}
			
			~KeyRepeat()
			{
				Term();
			}
			
			/// <summary>
			/// キーリピートを削除
			/// </summary>
			internal void Term()
			{
				Input.RemoveKeyRepeat(this);
			}
			
			/// <summary>
			/// キーリピート情報を取得する
			/// </summary>
			/// <returns>キーリピート情報</returns>
			internal GamePadButtons GetKeyRepeat()
			{
				return keyRepeat;
			}
		
			/// <summary>
			/// キーリピートをアップデートする
			/// </summary>
			internal void Update()
			{
				if (repeatInfo == null) return;
				GamePadButtons n = Input.GetPadData().Buttons;

				// Any change in the held set, release included, reports the new set at once and
				// restarts the pattern, so a press shows on the frame it happens.
				if (n == 0 || keyRepeatInput != n) {
					keyRepeat = n;
					keyRepeatInput = n;
					keyRepeatStep = 0;
					keyRepeatCount = 0;
					keyRepeatTimer = 0;

				} else if (keyRepeatInput == n) {
					int step = keyRepeatStep;
					// キーリピートタイマー加算
					keyRepeatTimer += Environ.GetSecPerFrame(1);
					// With the default pattern, step 0 waits 0.2 s, fires, and with count 1 moves
					// to step 1; step 1 has count 0, so it fires every 0.1 s and stays there.
					if (keyRepeatTimer >= repeatInfo[step].time) {
						keyRepeat = n;
						keyRepeatTimer = 0;

						if (repeatInfo[step].count > 0) {
							keyRepeatCount++;
							if (keyRepeatCount >= repeatInfo[step].count) {
								keyRepeatStep++;
								keyRepeatCount = 0;
							}
						}
					} else {
						// The mask is cleared between repeats, so callers see one pulse per
						// interval.
						keyRepeat = 0;
					}
				}
			}

			/// <summary>
			/// 入力が変化していない場合は、キーリピートのタイマーを加算する
			/// </summary>
			internal void UpdateKeyRepeatTimer()
			{
				if (repeatInfo == null) return;
				GamePadButtons n = Input.GetPadData().Buttons;

				// Adds time only; reporting a repeat and resetting on a change are left to Update.
				if (keyRepeatInput == n) {
					// キーリピートタイマー加算
					keyRepeatTimer += Environ.GetSecPerFrame(1);
				}
			}
		}
	}
}
