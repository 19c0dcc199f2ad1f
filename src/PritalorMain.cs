/*
 * Runs the game's top-level state machine. The constructor sets up the task system, graphics, the
 * Environ value store, the sprite layer and key repeat, and registers GameMain as the process.
 * Each call to GameMain is wrapped by FrameStart and FrameEnd and switches on the task status.
 * Scene states create one child task, and the matching _WAIT state polls it until its process
 * stops, deletes it and picks the next state from Environ values such as GameMode and GameResult.
 * LOADDATA, SAVEDATA and DIALOG end with ReturnStatus, so callers set the state to resume at
 * before switching into them.
 */
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace Pritalor
{
	/// <summary>
	/// Class PritalorMain
	/// </summary>
	public class PritalorMain : Task
	{
		enum GameMainStatus {
			INIT=0,

			TITLE,
			TITLE_WAIT,

			MENU,
			MENU_WAIT,

			GAME,
			GAME_WAIT,

			RESULT,
			RESULT_WAIT,

			LOADDATA,
			SAVEDATA,

			DIALOG,

			END,
		}
		private SpriteLayer spriteLayer;
		private PadInfo padInfo;
		private Task gameTask;

		/// <summary>
		/// Constructor
		/// </summary>
		public PritalorMain()
		{
			InitTask(4,4);//Task管理数と管理レベル数で初期化
			
			// Registers GameMain as this task's process, so the status switch below is what runs
			// for this task.
			SetProcess(GameMain);

			Init();

			// キーリピート用に初期化
			padInfo = new PadInfo();
			// Only the four direction buttons get key repeat.
			padInfo.InitKeyRepeat(GamePadButtons.Up | GamePadButtons.Down | GamePadButtons.Left | GamePadButtons.Right,null);
		}
		/// <summary>
		/// Destructor
		/// </summary>
		~PritalorMain()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <returns>void</returns>
		public void Init()
		{
			Graphics.Init();
			Environ.Init();
			InitInfo();

			// Layer生成
			spriteLayer = new SpriteLayer();
		}
		/// <summary>
		/// 終了
		/// </summary>
		/// <returns>void</returns>
		public void Term()
		{
			// Spriteを削除
			spriteLayer.DeleteSprite(); 
			// Textureを削除
			spriteLayer.DeleteTexture(); 
			// Layerを削除
			spriteLayer = null;

			// キーリピート用を終了
			padInfo.Term();
			// 各機能を終了
			Graphics.Term();
		}
		//ゲームに必要な情報を設定する
		public void InitInfo()
		{
			// ゲーム進行
			Environ.InitInfo("GameMode",0);
			// These calls give every named value a default before LOADDATA runs, so later GetInfo
			// calls find each key even without save data.
			Environ.InitInfo("GameLevel",1);
			Environ.InitInfo("PuzzleNum",0);
			Environ.InitInfo("TutorialNum",0);
			Environ.InitInfo("ReplayNum",1);
			Environ.InitInfo("ReplayInfo",new REPLAY_INFO());

			// ゲーム結果
			Environ.InitInfo("GameResult",100);
			Environ.InitInfo("GameResultScore",0);
			Environ.InitInfo("GameResultCubes",0);
			Environ.InitInfo("GameResultCombo",0);
			Environ.InitInfo("GameResultAllDel",0);
			Environ.InitInfo("GameResultLevel",0);
			Environ.InitInfo("GameResultRot",0);
			Environ.InitInfo("GameResultTime",0.0f);
			Environ.InitInfo("GameResultNewRecord",0);
			Environ.InitInfo("GameResultChangeRecord",0);
			Environ.InitInfo("GameResultChangeReplay",0);
			Environ.InitInfo("CorporateLogo",0);

			// 記録(セーブ対象)
			Environ.InitInfo("save","HiScoreTimeAttack",200000);
			Environ.InitInfo("save","HiScoreEndlessEasy",500000);
			Environ.InitInfo("save","HiScoreEndlessNormal",500000);
			Environ.InitInfo("save","HiScoreEndlessHard",500000);

			Environ.InitInfo("save","HiLevelEndlessEasy",1);
			Environ.InitInfo("save","HiLevelEndlessNormal",1);
			Environ.InitInfo("save","HiLevelEndlessHard",1);

			Environ.InitInfo("save","HiCubesTimeAttack",0);
			Environ.InitInfo("save","HiCubesEndlessEasy",0);
			Environ.InitInfo("save","HiCubesEndlessNormal",0);
			Environ.InitInfo("save","HiCubesEndlessHard",0);

			Environ.InitInfo("save","HiComboTimeAttack",0);
			Environ.InitInfo("save","HiComboEndlessEasy",0);
			Environ.InitInfo("save","HiComboEndlessNormal",0);
			Environ.InitInfo("save","HiComboEndlessHard",0);

			Environ.InitInfo("save","HiAllDelTimeAttack",0);
			Environ.InitInfo("save","HiAllDelEndlessEasy",0);
			Environ.InitInfo("save","HiAllDelEndlessNormal",0);
			Environ.InitInfo("save","HiAllDelEndlessHard",0);

			Environ.InitInfo("save","HiTimeEndlessEasy",0.0f);
			Environ.InitInfo("save","HiTimeEndlessNormal",0.0f);
			Environ.InitInfo("save","HiTimeEndlessHard",0.0f);

			// パズル結果
			for(int i=0;i<50;i++) {
				// The D2 format pads the index to two digits, so i=7 gives PuzzleResultRank07 and
				// i=49 gives PuzzleResultRank49.
				Environ.InitInfo("save",string.Format("PuzzleResultRank{0:D2}",i),0);
				Environ.InitInfo("save",string.Format("PuzzleResultBest{0:D2}",i),0);
			}

			// 設定
			Environ.InitInfo("save","KeyType",0);
			Environ.InitInfo("save","VolBGM",10);
			Environ.InitInfo("save","VolSE",10);
			Environ.InitInfo("save","AutoSave",1);
			Environ.InitInfo("save","EulaAccept",0);

			// デモ表示済みフラグ
			Environ.InitInfo("save","OpeningDemo",0);
			Environ.InitInfo("save","EndingDemo",0);
			Environ.InitInfo("save","PuzzleDemo25",0);
			Environ.InitInfo("save","PuzzleDemo50",0);
			Environ.InitInfo("save","LatestPuzzleNum",0);
			Environ.InitInfo("save","TrophyPreview",0);
		}
		//FrameStart
		private void FrameStart()
		{
			// Environment sync and input update run before the state switch, so every state sees
			// this frame's input.
			Environ.Sync();
			Input.Update();
		}
		private void FrameEnd()
		{
			// Sound update and buffer swap run after the switch on every frame, including the END
			// frame.
			Sound.Update();
			Graphics.Swap();
		}
		//ブロック開始
		private void StartBlocking()
		{
		}
		//ブロック終了
		private void EndBlocking()
		{
		}
		/// <summary>
		/// ゲームメイン
		/// </summary>
		/// <returns>void</returns>
		private void GameMain(Task task)
		{
			FrameStart();
			switch( task.GetStatus() ) {
			case (int)GameMainStatus.INIT:
				StartBlocking();
				{
					 //フィールド追加
					using (var fs = new FileStream ("/Application/data/puzzle/puzzle.bin", FileMode.Open, FileAccess.Read))
					{
					 	// The file holds fixed-size int records, each MSIZE*MSIZE field cells
					 	// followed by parameters. For example, with MSIZE 6 and MAX_INIT_PARAM 4,
					 	// a record is 40 ints or 160 bytes, so a 1600-byte file gives 10 puzzles.
					 	// Integer division drops any trailing partial record.
					 	var max=(int)fs.Length/sizeof(int)/(PuzzleScene.MSIZE*PuzzleScene.MSIZE+PuzzleScene.MAX_INIT_PARAM);
						var br=new BinaryReader(fs);
						var data=new INITIAL_CUBE[max];
						for(int i=0;i<max;i++) {
							var cube=new INITIAL_CUBE();
							for(int y=0;y<PuzzleScene.MSIZE;y++) {
								for(int x=0;x<PuzzleScene.MSIZE;x++) {
									// Cells are read row by row, y outer and x inner, so the file
									// order must match field[y,x].
									cube.field[y,x]=br.ReadInt32();
								}
							}
							cube.param[0]=br.ReadInt32();
							cube.param[1]=br.ReadInt32();
							cube.param[2]=br.ReadInt32();
							cube.param[3]=br.ReadInt32();
							data[i]=cube;
						}
						// The whole puzzle table is stored in Environ under the key "puzzle.bin",
						// where other scenes can look it up.
						Environ.InitInfo<INITIAL_CUBE>("puzzle.bin",data);
					}

					Sound.LoadSound(0,Define.SeList);
				}
				EndBlocking();

				Environ.SetInfo("GameMode",0);
				task.SetNextStatus();
				// INIT runs only once. SetNextStatus records TITLE as the state to resume at, and
				// the state then moves to LOADDATA, whose ReturnStatus leads to the title.
				task.ChangeStatus((int)GameMainStatus.LOADDATA);
				break;
			case (int)GameMainStatus.TITLE:
				{
					gameTask=CreateTask<PritalorTitle>("GameTitle",LOW);
					task.SetNextStatus();
				}
				break;
			case (int)GameMainStatus.TITLE_WAIT:
				// The child task is deleted only after its process has ended. gameTask is then
				// cleared so that END does not delete it a second time.
				if(gameTask.IsRunProcess()==false) {
					DeleteTask(gameTask);
					gameTask=null;
					task.SetNextStatus();

					//開始デモ
					{
						// The opening demo flag is set once and saved right away (the record
						// change flag makes SAVEDATA write it); after SAVEDATA returns, play
						// continues at MENU.
						if(Environ.GetInfo<int>("save","OpeningDemo")==0) {
							Environ.SetInfo("save","OpeningDemo",1);
							Environ.SetInfo("GameResultChangeRecord",1);
							task.ChangeStatus((int)GameMainStatus.SAVEDATA);
						}
					}
				}
				break;
			case (int)GameMainStatus.MENU:
				{
					gameTask=CreateTask<PritalorMenu>("GameMenu",LOW);
					task.SetNextStatus();
				}
				break;
			case (int)GameMainStatus.MENU_WAIT:
				if(gameTask.IsRunProcess()==false) {
					DeleteTask(gameTask);
					gameTask=null;
					// Modes 1 to 5 and 7 start play. Any other mode, including 0 and 6, goes back
					// to the title.
					switch(Environ.GetInfo<int>("GameMode")) {
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 7:
						task.SetStatus((int)GameMainStatus.GAME);
						break;
					default:
						task.SetStatus((int)GameMainStatus.TITLE);
						break;
					}
				}
				break;
			case (int)GameMainStatus.GAME:
				{
					gameTask=CreateTask<PritalorPlay>("GamePlay",LOW);
					task.SetNextStatus();
				}
				break;
			case (int)GameMainStatus.GAME_WAIT:
				if(gameTask.IsRunProcess()==false) {
					((PritalorPlay)gameTask).Term();
					DeleteTask(gameTask);
					gameTask=null;
					switch(Environ.GetInfo<int>("GameMode")) {
					case 1:
					case 2:
					case 4:
						// Only modes 1, 2 and 4 with GameResult still at 100 show the result
						// screen. Mode 3, for example, always returns to MENU.
						if(Environ.GetInfo<int>("GameResult")==100) {
							task.SetStatus((int)GameMainStatus.RESULT);
						}
						else {
							task.SetStatus((int)GameMainStatus.MENU);
						}
						break;
					default:
						task.SetStatus((int)GameMainStatus.MENU);
						break;
					}
				}
				break;
			case (int)GameMainStatus.RESULT:
				{
					gameTask=CreateTask<PritalorResult>("GameResult",LOW);
					task.SetNextStatus();
				}
				break;
			case (int)GameMainStatus.RESULT_WAIT:
				if(gameTask.IsRunProcess()==false) {
					DeleteTask(gameTask);
					gameTask=null;
					// MENU is set first so that the optional SAVEDATA pass, once it returns,
					// resumes at the menu.
					task.SetStatus((int)GameMainStatus.MENU);
					if( Environ.GetInfo<int>("GameResultChangeRecord")!=0 || Environ.GetInfo<int>("GameResultChangeReplay")!=0 ) {
						task.ChangeStatus((int)GameMainStatus.SAVEDATA);
					}
				}
				break;
			case (int)GameMainStatus.LOADDATA	:
				{
					var result=Environ.LoadInfo();
					// If LoadInfo returns 2, replay loading is skipped. A 2 from either call leads
					// to the error path.
					if(result!=2) {
						result=Environ.LoadReplay();
					}
					if(result==2) {
						Dialog.SetDialog("ERROR.","Load failed.\nSave data is corrupted.");
					 	// Both change flags are set so that SAVEDATA rewrites records and replays.
					 	// DIALOG is entered with SAVEDATA as its resume state, so the message
					 	// shows before saving.
					 	Environ.SetInfo("GameResultChangeRecord",1);
						Environ.SetInfo("GameResultChangeReplay",1);
						task.SetStatus((int)GameMainStatus.SAVEDATA);
						task.ChangeStatus((int)GameMainStatus.DIALOG);
					}
					else {
						task.ReturnStatus();
					}
				}
				break;
			case (int)GameMainStatus.SAVEDATA	:
				{
					// With neither change flag set, result stays 0 and the state returns at once.
					// The replay save runs only if the record save returned 0.
					var result=0;
					if(Environ.GetInfo<int>("GameResultChangeRecord")!=0) {
						result=Environ.SaveInfo();
				 	}
					if(result==0 && Environ.GetInfo<int>("GameResultChangeReplay")!=0) {
						result=Environ.SaveReplay();
				 	}
					if(result==0) {
						task.ReturnStatus();
					}
					else {
						Dialog.SetDialog("ERROR.","Save failed.\nPlease make additional space available.");
						// On failure the state is switched with SetStatus rather than
						// ChangeStatus, so DIALOG replaces SAVEDATA.
						task.SetStatus((int)GameMainStatus.DIALOG);
					}
				}
				break;
			case (int)GameMainStatus.DIALOG:
				// The dialog state polls once per frame and resumes the saved state after the
				// dialog closes.
				if(Dialog.IsDisp()==false) {
					task.ReturnStatus();
				}
				break;
			case (int)GameMainStatus.END:
				// A child task can still be live here, so it is removed before this task deletes
				// itself and ends its process.
				if(gameTask!=null) {
					DeleteTask(gameTask);
					gameTask=null;
				}
				DeleteTask();
				EndProcess();
				break;
			}
			FrameEnd();
		}
	}
}
