using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Pritalor
{
	/// <summary>
	/// The rules of a round: the cursor and its turns, squares and their score, combos, levels,
	/// black and special cubes, the end of the round, and its recording or replay. PritalorPlay
	/// calls Update once a frame; the cubes, InfoDisplay and PritalorCharacter read its members.
	/// </summary>
	class PritalorPlayer
	{
		// ゲームモード（ラウンドが終わった後）
		public const int GAME_MODE_END = -1;

		// gameAction: bits raised in the frame their event happens
		public const int GAME_ACTION_START = 0x00000001;		// Start pressed: the player gives up the round (both mascots fall down)
		public const int GAME_ACTION_AHST = 0x00000002;		// the round ends Above the High Score, a new record (strongly pleased)
		public const int GAME_ACTION_COMBO = 64;				// a square carries the combo on (pleased from 10, voice from 7)
		public const int GAME_ACTION_ALL_DELETE = 128;			// every cube on the board vanished (strongly pleased, biggest inhale)
		public const int GAME_ACTION_LOSE = 512;				// game over or puzzle failure (idle motions stop)
		public const int GAME_ACTION_TIME_UP = 1024;			// time attack's time is up (voice)
		public const int GAME_ACTION_CLEAR = 2048;				// puzzle cleared (pleased, holding the pose)
		public const int GAME_ACTION_AO_ROLL = 0x00010000;		// a block turned clockwise
		public const int GAME_ACTION_AO_ROTATE = 0x00020000;	// a block turned back
		public const int GAME_ACTION_AO_UP = 0x00040000;		// the cursor moved
		public const int GAME_ACTION_AO_RIGHT = 0x00080000;
		public const int GAME_ACTION_AO_LEFT = 0x00100000;
		public const int GAME_ACTION_AO_DOWN = 0x00200000;
		public const int GAME_ACTION_AO_OPERATION = GAME_ACTION_AO_ROLL | GAME_ACTION_AO_ROTATE | GAME_ACTION_AO_UP
			| GAME_ACTION_AO_RIGHT | GAME_ACTION_AO_LEFT | GAME_ACTION_AO_DOWN;

		// 操作（リプレイに記録するコマンド、0は終わり）
		private const int OP_UP = 1;
		private const int OP_DOWN = 2;
		private const int OP_LEFT = 3;
		private const int OP_RIGHT = 4;
		private const int OP_ROLL = 5;
		private const int OP_ROTATE = 6;

		private enum PlayerStatus { READY, PLAY, END }
		private enum RuleStep { IDLE, ROTATE, COLOR, EXP }

		private const float READY_TIME = 1.3f;				// READYからSTARTに変わるまで
		private const float TIME_ATTACK_LIMIT = 180.0f;		// タイムアタックの制限時間（秒）
		private const float EXP_INTERVAL = 0.03f;			// 破壊をずらす間隔（秒）
		private const int SCORE_CUBE = 100;					// 1キューブの得点（コンボ数倍）
		private const int SCORE_SPECIAL = 10000;			// スキルキューブのボーナス
		private const int SCORE_ALL_DELETE = 100000;		// 全消しボーナス
		private const int DANGER_BLACK = 48;				// これ以上黒いとピンチ
		private const int NO_END_INFO = InfoDisplay.NO_INFO;	// バナーなしで終わる（やめた、リプレイを止めた）

		// level, cubes cleared for the next level, cubes cleared between special cubes (0 none),
		// a multi cube within this many new cubes after each refill (0 none), seconds between black cubes (0 none)
		private static LEVEL_INFO[] TimeAttackLevel = new LEVEL_INFO[] {
			new LEVEL_INFO(1, 0, 30, 6, 0.0f),
		};
		private static LEVEL_INFO[][] EndlessLevel = new LEVEL_INFO[][] {
			new LEVEL_INFO[] {		// Easy
				new LEVEL_INFO(1, 30, 0, 0, 6.0f),
				new LEVEL_INFO(2, 60, 40, 8, 5.0f),
				new LEVEL_INFO(3, 100, 40, 8, 4.5f),
				new LEVEL_INFO(4, 150, 35, 6, 4.0f),
				new LEVEL_INFO(5, 0, 30, 6, 3.5f),
			},
			new LEVEL_INFO[] {		// Normal
				new LEVEL_INFO(1, 30, 0, 8, 4.0f),
				new LEVEL_INFO(2, 60, 40, 6, 3.5f),
				new LEVEL_INFO(3, 100, 35, 6, 3.0f),
				new LEVEL_INFO(4, 150, 30, 5, 2.5f),
				new LEVEL_INFO(5, 0, 30, 5, 2.0f),
			},
			new LEVEL_INFO[] {		// Hard
				new LEVEL_INFO(1, 30, 40, 6, 2.5f),
				new LEVEL_INFO(2, 60, 35, 5, 2.0f),
				new LEVEL_INFO(3, 100, 30, 5, 1.5f),
				new LEVEL_INFO(4, 150, 25, 4, 1.25f),
				new LEVEL_INFO(5, 0, 25, 4, 1.0f),
			},
		};

		public int gameMode;
		public int gameAction;
		public int gameLevel;
		public int gameScore;
		public float gameTime;
		public int hiScore;
		public int deleteCube;
		public INITIAL_CUBE[] puzzleInfo;
		public int puzzleNumber;
		public int rotationCounter;

		private PritalorCube pritalorCube;
		private PritalorCharacter pritalorCharacter;
		private InfoDisplay infoDisplay;
		private PadInfo padInfo;
		private Sprite cursorSprite;
		private int cursorX;
		private int cursorY;
		private int direction;
		private PlayerStatus status;
		private RuleStep step;
		private float timer;
		private float playTime;
		private int difficulty;
		private LEVEL_INFO[] levelTable;
		private int comboCount;
		private int comboMax;
		private int allDeleteCount;
		private int specialCount;
		private float blackTimer;
		private string[] voice = new string[2];

		// リプレイ（記録中はrecord、再生中はreplay）
		private REPLAY_INFO record;
		private REPLAY_INFO replay;
		private int frame;
		private int commandIndex;
		private int commandFrame;

		/// <summary>
		/// Reads the round from Environ: its mode, difficulty or puzzle, and the record to beat.
		/// </summary>
		public PritalorPlayer()
		{
			gameMode = Environ.GetInfo<int>("GameMode");
			difficulty = Environ.GetInfo<int>("GameLevel");
			if (gameMode == 3) {
				// リプレイは記録したラウンドのモードと難易度で遊ぶ
				replay = Environ.GetInfo<REPLAY_INFO>("ReplayInfo");
				gameMode = replay.cube.param[0];
				difficulty = replay.cube.param[1];
			}
			puzzleInfo = Environ.GetInfoList<INITIAL_CUBE>("puzzle.bin");
			puzzleNumber = Environ.GetInfo<int>("PuzzleNum");
			gameLevel = 1;
			if (gameMode == 1) {
				gameTime = TIME_ATTACK_LIMIT;
				levelTable = TimeAttackLevel;
			} else if (gameMode == 2) {
				levelTable = EndlessLevel[difficulty - 1];
			}
			if (gameMode == 1 || gameMode == 2) {
				hiScore = Environ.GetInfo<int>("save", "HiScore" + GetRecordName(gameMode, difficulty));
			}
		}

		/// <summary>
		/// The name the save group gives a mode's records: TimeAttack, EndlessEasy, EndlessNormal or
		/// EndlessHard.
		/// </summary>
		public static string GetRecordName(int mode, int level)
		{
			if (mode == 1) return "TimeAttack";
			return new string[] { "EndlessEasy", "EndlessNormal", "EndlessHard" }[level - 1];
		}

		/// <summary>
		/// Lays out the board and the cursor and shows READY; cube, character and info display are
		/// already initialised with this player.
		/// </summary>
		public void InitPlayer(PritalorCube cube, PritalorCharacter character, InfoDisplay info, SpriteLayer layer)
		{
			pritalorCube = cube;
			pritalorCharacter = character;
			infoDisplay = info;

			pritalorCube.cubeRand = (uint)System.Environment.TickCount;
			if (replay != null) {
				pritalorCube.InitFieldCube(replay.cube);
				pritalorCube.cubeRand = (uint)replay.cube.param[2];
			} else if (gameMode == 4) {
				pritalorCube.InitFieldCube(puzzleInfo[puzzleNumber]);
			} else {
				pritalorCube.InitFieldCube();
			}
			Environ.SetInfo("GameResult", 100);

			layer.LoadTexture("game/image/cursor");
			cursorSprite = layer.CreateSprite("cursor", "game/image/cursor");
			cursorSprite.SetCenter(0.5f, 0.5f);
			cursorSprite.SetPriority(945);
			cursorX = 3;
			cursorY = 3;

			padInfo = new PadInfo();
			padInfo.InitKeyRepeat();

			infoDisplay.SetInfo(InfoDisplay.INFO_READY_START);
			status = PlayerStatus.READY;
			step = RuleStep.IDLE;
		}

		public void Term()
		{
			padInfo.Term();
		}

		public bool IsEnd()
		{
			return status == PlayerStatus.END;
		}

		public PritalorCharacter GetCharacter()
		{
			return pritalorCharacter;
		}

		public int GetComboCount()
		{
			return comboCount;
		}

		public bool IsCombo()
		{
			return comboCount >= 2;
		}

		/// <summary>
		/// The endless board is nearly black.
		/// </summary>
		public bool IsDanger()
		{
			if (gameMode != 2) return false;
			int black = 0;
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo cube = pritalorCube.cubeInfo[y, x];
					if (cube != null && cube.cubeColor == PuzzleScene.CUBE_COLOR_BLACK) black++;
				}
			}
			return black >= DANGER_BLACK;
		}

		/// <summary>
		/// One voice at a time in each slot: a new one stops the one before.
		/// </summary>
		public void PlayVoice(int slot, string name)
		{
			if (voice[slot] != null) {
				Sound.StopSound(voice[slot]);
			}
			Sound.PlaySound(0, name);
			voice[slot] = name;
		}

		//---------------------------------------------------------------------------
		public void Update()
		{
			gameAction = 0;
			switch (status) {
			case PlayerStatus.READY:
				timer += Environ.GetSecPerFrame(1.0f);
				if (timer >= READY_TIME) {
					StartRecord();
					status = PlayerStatus.PLAY;
				}
				break;
			case PlayerStatus.PLAY:
				Operate();
				if (status == PlayerStatus.PLAY) {
					Rule();
				}
				frame++;
				break;
			}
			pritalorCube.CubeUpdate();
			cursorSprite.SetPosition(pritalorCube.GetCubeXPos(cursorX) + 0.0925f, pritalorCube.GetCubeYPos(cursorY) - 0.092f);
		}

		/// <summary>
		/// Time attack and endless rounds record their start board, the seed of cubeRand and every
		/// operation, so the round can be played again.
		/// </summary>
		private void StartRecord()
		{
			if (replay != null || (gameMode != 1 && gameMode != 2)) return;
			record = new REPLAY_INFO();
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo cube = pritalorCube.cubeInfo[y, x];
					if (cube != null) {
						record.cube.field[y, x] = (cube.cubeType << 16) | (cube.cubeColor << 8) | cube.cubeNumber;
					}
				}
			}
			record.cube.param[0] = gameMode;
			record.cube.param[1] = difficulty;
			record.cube.param[2] = (int)pritalorCube.cubeRand;
		}

		/// <summary>
		/// Operations come from the pad, or in a replay from the record: each command holds the
		/// frames since the command before it.
		/// </summary>
		private void Operate()
		{
			if (replay != null) {
				if (padInfo.IsBack() || padInfo.IsTrigger(PadInfo.KEY_START)) {
					EndRound(NO_END_INFO, 0);
					return;
				}
				while (commandIndex < REPLAY_INFO.MAX_REPLAY_FRAME && replay.command[commandIndex].operation != 0
						&& commandFrame + replay.command[commandIndex].frame == frame) {
					commandFrame = frame;
					Operation(replay.command[commandIndex].operation);
					commandIndex++;
				}
				return;
			}
			if (padInfo.IsTrigger(PadInfo.KEY_START)) {
				// 途中でやめる（結果なし）
				Environ.SetInfo("GameResult", 0);
				EndRound(NO_END_INFO, GAME_ACTION_START);
				return;
			}
			if (padInfo.IsKeyRepeate(PadInfo.KEY_UP)) Operation(OP_UP);
			else if (padInfo.IsKeyRepeate(PadInfo.KEY_DOWN)) Operation(OP_DOWN);
			else if (padInfo.IsKeyRepeate(PadInfo.KEY_LEFT)) Operation(OP_LEFT);
			else if (padInfo.IsKeyRepeate(PadInfo.KEY_RIGHT)) Operation(OP_RIGHT);
			if (padInfo.IsTrigger(PadInfo.KEY_CIRCLE)) Operation(OP_ROLL);
			else if (padInfo.IsTrigger(PadInfo.KEY_CROSS)) Operation(OP_ROTATE);
		}

		/// <summary>
		/// Carries out one operation; one that changes nothing is not recorded.
		/// </summary>
		private void Operation(int op)
		{
			int action = 0;
			switch (op) {
			case OP_UP:		if (cursorY > 0) { cursorY--; action = GAME_ACTION_AO_UP; } break;
			case OP_DOWN:	if (cursorY < PuzzleScene.MSIZE - 2) { cursorY++; action = GAME_ACTION_AO_DOWN; } break;
			case OP_LEFT:	if (cursorX > 0) { cursorX--; action = GAME_ACTION_AO_LEFT; } break;
			case OP_RIGHT:	if (cursorX < PuzzleScene.MSIZE - 2) { cursorX++; action = GAME_ACTION_AO_RIGHT; } break;
			case OP_ROLL:
			case OP_ROTATE:
				if (step != RuleStep.IDLE) break;
				direction = (op == OP_ROLL) ? 0 : 1;
				if (pritalorCube.InitRotationCube(cursorX, cursorY, direction) > 0) {
					rotationCounter++;
					step = RuleStep.ROTATE;
					Sound.PlaySound(0, "SE_cube_rot");
					action = (op == OP_ROLL) ? GAME_ACTION_AO_ROLL : GAME_ACTION_AO_ROTATE;
				}
				break;
			}
			if (action == 0) return;
			gameAction |= action;
			if (record != null && commandIndex < REPLAY_INFO.MAX_REPLAY_FRAME) {
				record.command[commandIndex].frame = (short)(frame - commandFrame);
				record.command[commandIndex].operation = (short)op;
				commandFrame = frame;
				commandIndex++;
			}
		}

		/// <summary>
		/// A turn runs to its end, then its squares change colour, explode one after another and
		/// leave their cells to be refilled; no block turns until that is over.
		/// </summary>
		private void Rule()
		{
			float secPerFrame = Environ.GetSecPerFrame(1.0f);
			playTime += secPerFrame;
			switch (step) {
			case RuleStep.ROTATE:
				if (!pritalorCube.RotationCube()) {
					step = RuleStep.IDLE;
					Check(true);
				}
				break;
			case RuleStep.COLOR:
				if (!pritalorCube.CheckCubeAction(CubeData.CUBE_ACTION_NORMAL_GY)) {
					float delay = 0.0f;
					for (int y = 0; y < PuzzleScene.MSIZE; y++) {
						for (int x = 0; x < PuzzleScene.MSIZE; x++) {
							CubeInfo cube = pritalorCube.cubeInfo[y, x];
							if (cube != null && cube.cubeMark > 0) {
								cube.cubeActionTimer = delay;
								delay += EXP_INTERVAL;
							}
						}
					}
					pritalorCube.SetNewMarkCubeAction(CubeData.CUBE_ACTION_EXP);
					Sound.PlaySound(0, "SE_cube_exp");
					step = RuleStep.EXP;
				}
				break;
			case RuleStep.EXP:
				if (!pritalorCube.CheckCubeAction(CubeData.CUBE_ACTION_EXP)) {
					step = RuleStep.IDLE;
					Check(false);
				}
				break;
			}
			if (status != PlayerStatus.PLAY) return;

			if (gameMode == 1) {
				gameTime -= secPerFrame;
				if (gameTime <= 0.0f) {
					gameTime = 0.0f;
					EndRound(InfoDisplay.INFO_TIMEUP, GAME_ACTION_TIME_UP);
				}
			} else if (gameMode == 2) {
				gameTime += secPerFrame;
				// 黒いキューブが増える
				blackTimer += secPerFrame;
				if (levelTable[gameLevel - 1].black > 0.0f && blackTimer >= levelTable[gameLevel - 1].black) {
					blackTimer = 0.0f;
					CubeInfo cube = pritalorCube.GetStayCube();
					if (cube != null) cube.ChangeCubeColor(PuzzleScene.CUBE_COLOR_BLACK);
				}
				if (step == RuleStep.IDLE && pritalorCube.IsGameOver()) {
					EndRound(InfoDisplay.INFO_GAME_OVER, GAME_ACTION_LOSE);
				}
			}
		}

		/// <summary>
		/// Marks the new squares; after an explosion it first frees the exploded cells and refills
		/// them. A turn that makes no square ends the combo.
		/// </summary>
		private void Check(bool turn)
		{
			int count = pritalorCube.MarkGroupCube();
			bool special = pritalorCube.IsSpecialCubeDelete();
			if (!turn) {
				bool allDelete = pritalorCube.IsAllDelete();
				pritalorCube.DeleteMarkCube();
				if (allDelete) {
					allDeleteCount++;
					gameAction |= GAME_ACTION_ALL_DELETE;
					if (gameMode == 4) {
						EndRound(InfoDisplay.INFO_CLEAR, GAME_ACTION_CLEAR);
						return;
					}
					gameScore += SCORE_ALL_DELETE;
					infoDisplay.SetInfo(InfoDisplay.INFO_BOUNS, 1, new Vector2(0.0f, 0.2f));
				}
				if (gameMode != 4) {
					if (levelTable[gameLevel - 1].multi > 0) pritalorCube.ReqMultiCube(levelTable[gameLevel - 1].multi);
					pritalorCube.SetWaitingFieldCube();
				}
			}
			if (count > 0) {
				// A special cube's sweep marks more cubes than its square counts.
				count = pritalorCube.CountNewMarkCubeType(PuzzleScene.CUBE_TYPE_NORMAL) + pritalorCube.CountNewMarkCubeType(1)
					+ pritalorCube.CountNewMarkCubeType(PuzzleScene.CUBE_TYPE_SKILL);
				comboCount++;
				if (comboCount > comboMax) comboMax = comboCount;
				int score = count * SCORE_CUBE * comboCount;
				Vector2 pos = new Vector2(pritalorCube.GetCubeXPos(cursorX) + 0.0925f, pritalorCube.GetCubeYPos(cursorY) - 0.092f);
				infoDisplay.SetInfo(InfoDisplay.INFO_SCORE, score, pos);
				if (comboCount >= 2) {
					gameAction |= GAME_ACTION_COMBO;
					infoDisplay.SetInfo(InfoDisplay.INFO_COMBO, comboCount, new Vector2(pos.X, pos.Y - 0.1f));
				}
				if (special) {
					score += SCORE_SPECIAL;
					infoDisplay.SetInfo(InfoDisplay.INFO_BOUNS, 0, new Vector2(0.0f, 0.2f));
				}
				gameScore += score;
				deleteCube += count;
				pritalorCube.SetNewMarkCubeMarker(direction);
				pritalorCube.ChangeNewMarkCubeType(special ? 3 : 2);
				step = RuleStep.COLOR;
				if (gameMode == 1 || gameMode == 2) {
					LevelUp();
					specialCount += count;
					if (levelTable[gameLevel - 1].special > 0 && specialCount >= levelTable[gameLevel - 1].special) {
						specialCount = 0;
						CubeInfo cube = pritalorCube.GetStayCube();
						if (cube != null) cube.ChangeCubeType(PuzzleScene.CUBE_TYPE_SKILL);
					}
				}
			} else if (turn) {
				comboCount = 0;
			}
			if (gameMode == 4 && step == RuleStep.IDLE && rotationCounter >= puzzleInfo[puzzleNumber].param[3]) {
				EndRound(InfoDisplay.INFO_FEILURE, GAME_ACTION_LOSE);
			}
		}

		private void LevelUp()
		{
			while (gameMode == 2 && gameLevel < levelTable.Length && deleteCube >= levelTable[gameLevel - 1].next) {
				gameLevel++;
				infoDisplay.SetInfo(InfoDisplay.INFO_LEVEL_UP, 0, new Vector2(0.0f, 0.4f));
			}
		}

		/// <summary>
		/// Ends the round with its banner. A round that ends by its rules leaves its figures for
		/// the result screen and its record as the replay.
		/// </summary>
		private void EndRound(int info, int action)
		{
			if (info != NO_END_INFO) {
				infoDisplay.SetInfo(info);
				if (replay == null) {
					if ((gameMode == 1 || gameMode == 2) && gameScore > hiScore) action = GAME_ACTION_AHST;
					Environ.SetInfo("GameResultScore", gameScore);
					Environ.SetInfo("GameResultCubes", deleteCube);
					Environ.SetInfo("GameResultCombo", comboMax);
					Environ.SetInfo("GameResultAllDel", allDeleteCount);
					Environ.SetInfo("GameResultLevel", gameLevel);
					Environ.SetInfo("GameResultRot", rotationCounter);
					Environ.SetInfo("GameResultTime", playTime);
					if (record != null) Environ.SetInfo("ReplayInfo", record);
				}
			}
			gameAction |= action;
			gameMode = GAME_MODE_END;
			status = PlayerStatus.END;
		}
	}
}
