/*
 * Builds the result screen from the GameResult values in Environ. Time attack (1) and endless (2)
 * compare each figure with the save record under that mode's GetRecordName suffix and list the
 * rows. Puzzle (4) works out the rank, keeps the best turn count and opens the next puzzle. It
 * leaves GameResultNewRecord, GameResultChangeRecord and GameResultChangeReplay set for the
 * caller, then waits for Enter and frees its sprites.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Pritalor
{
	/// <summary>
	/// The result screen: shows the round's figures, keeps each one that beats the save group's
	/// record (and a puzzle's rank and best), and asks PritalorMain to save them. Enter ends it.
	/// </summary>
	class PritalorResult : Task
	{
		enum ResultStatus {
			INIT = 0,
			WAIT,
			END,
		}
		// result_labelのパターン番号
		private const int LABEL_SCORE = 0;
		private const int LABEL_LEVEL = 1;
		private const int LABEL_CUBES = 2;
		private const int LABEL_COMBO = 3;
		private const int LABEL_ALL_DELETE = 4;
		private const int LABEL_TURN = 5;
		private const int LABEL_TIME = 6;
		private const int LABEL_RANK = 7;
		private const int LABEL_NUM = 8;

		private SpriteLayer spriteLayer;
		private PadInfo padInfo;
		private int rowNumber;
		private bool newRecord;

		public PritalorResult()
		{
			SetProcess(ResultMain);
		}

		/// <summary>
		/// Keeps value as the record when it is higher.
		/// </summary>
		private void KeepRecord<T>(string name, T value) where T : System.IComparable<T>, new()
		{
			// Only a strictly greater value counts, so matching a record neither stores it nor
			// sets newRecord. The float time is kept the same way, with a longer endless time
			// counting as higher.
			if (value.CompareTo(Environ.GetInfo<T>("save", name)) > 0) {
				Environ.SetInfo("save", name, value);
				newRecord = true;
			}
		}

		/// <summary>
		/// One line of the screen: its label and the value's digits.
		/// </summary>
		private void AddRow(int label, int value)
		{
			// Rows go down from 0.6 by 0.2 in the order AddRow is called. For example, the third
			// row is at 0.2.
			float y = 0.6f - 0.2f * rowNumber;
			rowNumber++;
			Sprite sprite = spriteLayer.CreateSprite("label", "result/result_label");
			sprite.SetCenter(0.5f, 0.5f);
			sprite.SetPattern(label);
			sprite.SetPosition(-0.5f, y);
			sprite.SetPriority(110);
			int digitNum = MathUtil.GetDigitNum((uint)value);
			// Digits are right-aligned, starting with the ones digit at 0.8 and moving 0.055 left
			// each. For 400 the digits sit at 0.8, 0.745 and 0.69.
			for (int i = 0; i < digitNum; i++) {
				sprite = spriteLayer.CreateSprite("number", "game/image/number");
				sprite.SetCenter(0.5f, 0.5f);
				sprite.SetFrame(MathUtil.GetDigit((uint)value, i), PuzzleScene.AXIS_X);
				sprite.SetPosition(0.8f - 0.055f * i, y);
				sprite.SetPriority(110);
			}
		}

		private void ResultMain(Task task)
		{
			switch (task.GetStatus()) {
			case (int)ResultStatus.INIT:
				spriteLayer = new SpriteLayer();
				spriteLayer.LoadTexture("result/result_bg");
				spriteLayer.LoadTexture("result/result_label", new Vector2i(1, LABEL_NUM));
				spriteLayer.LoadTexture("result/new_record");
				spriteLayer.LoadTexture("game/image/number", new Vector2i(10, 1));
				spriteLayer.CreateSprite(new SpriteLayer.SpriteInfo[] {
					new SpriteLayer.SpriteInfo(100, 0.0f, 0.0f, "result/result_bg"),
				});

				int mode = Environ.GetInfo<int>("GameMode");
				int score = Environ.GetInfo<int>("GameResultScore");
				int cubes = Environ.GetInfo<int>("GameResultCubes");
				int combo = Environ.GetInfo<int>("GameResultCombo");
				int allDelete = Environ.GetInfo<int>("GameResultAllDel");
				int level = Environ.GetInfo<int>("GameResultLevel");
				int turn = Environ.GetInfo<int>("GameResultRot");
				float time = Environ.GetInfo<float>("GameResultTime");
				newRecord = false;
				// The flag is cleared first so that only time attack and endless rounds set it.
				Environ.SetInfo("GameResultChangeReplay", 0);
				if (mode == 1 || mode == 2) {
					string name = PritalorPlayer.GetRecordName(mode, Environ.GetInfo<int>("GameLevel"));
					KeepRecord("HiScore" + name, score);
					KeepRecord("HiCubes" + name, cubes);
					KeepRecord("HiCombo" + name, combo);
					KeepRecord("HiAllDel" + name, allDelete);
					AddRow(LABEL_SCORE, score);
					if (mode == 2) {
						KeepRecord("HiLevel" + name, level);
						KeepRecord("HiTime" + name, time);
						AddRow(LABEL_LEVEL, level);
					}
					AddRow(LABEL_CUBES, cubes);
					AddRow(LABEL_COMBO, combo);
					AddRow(LABEL_ALL_DELETE, allDelete);
					AddRow(LABEL_TURN, turn);
					// The time row shows whole seconds only. The record keeps the float.
					if (mode == 2) AddRow(LABEL_TIME, (int)time);
					// この回をリプレイとして保存
					Environ.SetInfo("GameResultChangeReplay", 1);
				} else if (mode == 4) {
					// 全消しでクリア。ランクはparam[0]手以内で3、param[1]手以内で2、それ以外は1
					int number = Environ.GetInfo<int>("PuzzleNum");
					INITIAL_CUBE[] puzzle = Environ.GetInfoList<INITIAL_CUBE>("puzzle.bin");
					int rank = 0;
					if (allDelete > 0) {
						// For example, with param[0] 1 and param[1] 3, clearing in 1 turn gives
						// rank 3, in 2 turns rank 2, and in 4 turns rank 1. An unclear board keeps
						// rank 0 and saves nothing.
						rank = (turn <= puzzle[number].param[0]) ? 3 : (turn <= puzzle[number].param[1]) ? 2 : 1;
						KeepRecord(string.Format("PuzzleResultRank{0:D2}", number), rank);
						string best = string.Format("PuzzleResultBest{0:D2}", number);
						// A stored best of 0 means no clear yet, so the first clear is always
						// stored. After that, fewer turns win.
						if (Environ.GetInfo<int>("save", best) == 0 || turn < Environ.GetInfo<int>("save", best)) {
							Environ.SetInfo("save", best, turn);
							newRecord = true;
						}
						// KeepRecord only ever raises LatestPuzzleNum, and never past the last
						// puzzle. Clearing an earlier puzzle again leaves it unchanged.
						if (number + 1 < puzzle.Length) KeepRecord("LatestPuzzleNum", number + 1);
					}
					AddRow(LABEL_TURN, turn);
					AddRow(LABEL_RANK, rank);
				}
				// Both flags carry the same value.
				Environ.SetInfo("GameResultNewRecord", newRecord ? 1 : 0);
				Environ.SetInfo("GameResultChangeRecord", newRecord ? 1 : 0);
				if (newRecord) {
					Sprite sprite = spriteLayer.CreateSprite("record", "result/new_record");
					sprite.SetCenter(0.5f, 0.5f);
					sprite.SetPosition(0.0f, 0.85f);
					sprite.SetPriority(110);
				}
				padInfo = new PadInfo();
				task.SetNextStatus();
				break;
			case (int)ResultStatus.WAIT:
				if (padInfo.IsEnter()) {
					Sound.PlaySound(0, "SE_decide");
					task.SetNextStatus();
				}
				break;
			case (int)ResultStatus.END:
				padInfo.Term();
				spriteLayer.DeleteSprite();
				spriteLayer.DeleteTexture();
				EndProcess();
				break;
			}
		}
	}
}
