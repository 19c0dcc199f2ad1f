/*
 * Runs the menu as a three-state task. INIT builds seven item rows, a cursor and a two-digit
 * puzzle number, and sets up a one-column CursorSelector. SELECT moves the cursor, changes the
 * puzzle number with left and right while on the puzzle row, and on Enter writes GameMode into
 * Environ (1 time attack, 2 endless, 3 replay, 4 puzzle, 0 title), along with GameLevel or
 * PuzzleNum. Back writes GameMode 0. END releases the pad and the layer's sprites and textures,
 * then ends the process.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Pritalor
{
	/// <summary>
	/// The menu: a list moved through with the direction buttons; Enter picks a mode (and with it
	/// a difficulty or a puzzle number), Back returns to the title.
	/// </summary>
	class PritalorMenu : Task
	{
		enum MenuStatus {
			INIT = 0,
			SELECT,
			END,
		}
		// 項目（menu_itemのパターン番号）
		private const int MENU_TIME_ATTACK = 0;
		/// <summary>
		/// These numbers are both the item's pattern in menu_item and its index in the cursor map,
		/// so their order is the on-screen order.
		/// </summary>
		private const int MENU_ENDLESS_EASY = 1;
		private const int MENU_ENDLESS_NORMAL = 2;
		private const int MENU_ENDLESS_HARD = 3;
		private const int MENU_PUZZLE = 4;
		private const int MENU_REPLAY = 5;
		private const int MENU_TITLE = 6;
		private const int MENU_NUM = 7;

		private SpriteLayer spriteLayer;
		private PadInfo padInfo;
		private CursorSelector cursorSelector;
		private Sprite cursorSprite;
		private Sprite[] puzzleNumberSprite = new Sprite[2];
		private int puzzleNumber;
		private int puzzleMax;

		public PritalorMenu()
		{
			SetProcess(MenuMain);
		}

		/// <summary>
		/// Item 0 sits at 0.6 and each next item 0.2 lower. For example, Puzzle (4) is at -0.2 and
		/// Title (6) at -0.6.
		/// </summary>
		private float GetItemYPos(int item)
		{
			return 0.6f - 0.2f * item;
		}

		private void MenuMain(Task task)
		{
			switch (task.GetStatus()) {
			case (int)MenuStatus.INIT:
				spriteLayer = new SpriteLayer();
				spriteLayer.LoadTexture("menu/menu_bg");
				spriteLayer.LoadTexture("menu/menu_item", new Vector2i(1, MENU_NUM));
				spriteLayer.LoadTexture("menu/menu_cursor");
				spriteLayer.LoadTexture("game/image/number", new Vector2i(10, 1));
				spriteLayer.CreateSprite(new SpriteLayer.SpriteInfo[] {
					new SpriteLayer.SpriteInfo(100, 0.0f, 0.0f, "menu/menu_bg"),
				});

				// 縦に並んだ項目（上下でCursorSelectorの列が動く）
				cursorSelector = new CursorSelector();
				// The map is a single line of MENU_NUM entries, and the selected row is read back
				// from GetCursor().col.
				cursorSelector.InitCursorMap(1, MENU_NUM);
				// Replay is offered only while a recorded round is stored.
				bool replay = Environ.GetInfo<REPLAY_INFO>("ReplayInfo").cube.param[0] != 0;
				if (!replay) {
					// With the entry marked CURSOR_SKIP, the cursor passes over Replay.
					cursorSelector.SetCursorMap(0, MENU_REPLAY, CursorSelector.CURSOR_SKIP);
				}
				for (int i = 0; i < MENU_NUM; i++) {
					Sprite item = spriteLayer.CreateSprite("item", "menu/menu_item");
					item.SetCenter(0.5f, 0.5f);
					item.SetPattern(i);
					item.SetPosition(0.0f, GetItemYPos(i));
					item.SetPriority(110);
					// Half alpha greys out Replay when it cannot be chosen.
					if (i == MENU_REPLAY && !replay) item.SetColor(1.0f, 1.0f, 1.0f, 0.5f);
				}
				cursorSprite = spriteLayer.CreateSprite("cursor", "menu/menu_cursor");
				cursorSprite.SetCenter(0.5f, 0.5f);
				cursorSprite.SetPriority(120);

				// パズルは解いたものの次まで選べる
				puzzleMax = System.Math.Min(Environ.GetInfo<int>("save", "LatestPuzzleNum"), Environ.GetInfoList<INITIAL_CUBE>("puzzle.bin").Length - 1);
				// The stored PuzzleNum is clamped into 0..puzzleMax. For example, LatestPuzzleNum
				// 1 with more than two puzzles gives puzzleMax 1, so a stored 5 becomes 1.
				puzzleNumber = System.Math.Max(0, System.Math.Min(Environ.GetInfo<int>("PuzzleNum"), puzzleMax));
				for (int i = 0; i < 2; i++) {
					puzzleNumberSprite[i] = spriteLayer.CreateSprite("number", "game/image/number");
					puzzleNumberSprite[i].SetCenter(0.5f, 0.5f);
					// Digit i sits 0.055 further left: i 0 (ones) at 0.5, i 1 (tens) at 0.445.
					puzzleNumberSprite[i].SetPosition(0.5f - 0.055f * i, GetItemYPos(MENU_PUZZLE));
					puzzleNumberSprite[i].SetPriority(110);
				}
				padInfo = new PadInfo();
				padInfo.InitKeyRepeat();
				task.SetNextStatus();
				break;
			case (int)MenuStatus.SELECT:
				// Left and right are passed as false so they never move the cursor. That leaves
				// them for the puzzle number.
				if (cursorSelector.CheckCursor(padInfo.IsKeyRepeate(PadInfo.KEY_UP), padInfo.IsKeyRepeate(PadInfo.KEY_DOWN), false, false)) {
					Sound.PlaySound(0, "SE_cursor");
				}
				// The row is read after this frame's move, so an Enter on the same frame acts on
				// the new row.
				int select = cursorSelector.GetCursor().col;
				if (select == MENU_PUZZLE) {
					int num = puzzleNumber;
					if (padInfo.IsKeyRepeate(PadInfo.KEY_LEFT) && num > 0) num--;
					if (padInfo.IsKeyRepeate(PadInfo.KEY_RIGHT) && num < puzzleMax) num++;
					if (num != puzzleNumber) {
						puzzleNumber = num;
						Sound.PlaySound(0, "SE_cursor");
					}
				}
				if (padInfo.IsEnter()) {
					Sound.PlaySound(0, "SE_decide");
					switch (select) {
					case MENU_TIME_ATTACK:
						Environ.SetInfo("GameMode", 1);
						break;
					case MENU_ENDLESS_EASY:
					case MENU_ENDLESS_NORMAL:
					case MENU_ENDLESS_HARD:
						Environ.SetInfo("GameMode", 2);
						// Easy, Normal and Hard map to GameLevel 1, 2 and 3.
						Environ.SetInfo("GameLevel", select - MENU_ENDLESS_EASY + 1);
						break;
					case MENU_PUZZLE:
						Environ.SetInfo("GameMode", 4);
						// PuzzleNum is stored zero-based. Only the display adds one.
						Environ.SetInfo("PuzzleNum", puzzleNumber);
						break;
					case MENU_REPLAY:
						Environ.SetInfo("GameMode", 3);
						break;
					case MENU_TITLE:
						Environ.SetInfo("GameMode", 0);
						break;
					}
					task.SetNextStatus();
				} else if (padInfo.IsBack()) {
					Sound.PlaySound(0, "SE_cancel");
					Environ.SetInfo("GameMode", 0);
					task.SetNextStatus();
				}
				// The cursor is placed every frame, including the frame on which Enter or Back is
				// pressed.
				cursorSprite.SetPosition(-0.4f, GetItemYPos(select));
				for (int i = 0; i < 2; i++) {
					// puzzleNumber + 1 is shown, so puzzle index 1 reads 02.
					puzzleNumberSprite[i].SetFrame(MathUtil.GetDigit((uint)(puzzleNumber + 1), i), PuzzleScene.AXIS_X);
				}
				break;
			case (int)MenuStatus.END:
				padInfo.Term();
				spriteLayer.DeleteSprite();
				spriteLayer.DeleteTexture();
				EndProcess();
				break;
			}
		}
	}
}
