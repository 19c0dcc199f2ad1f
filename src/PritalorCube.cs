/*
 * Manages the puzzle board's cubes. A fixed pool of 69 CubeInfo objects, each with its own sprite,
 * is handed out by AssigenCube; a cube goes back to the pool when its number is set to
 * CUBE_BLANK_NUMBER. cubeInfo holds the cubes placed on the grid, indexed [y, x]. A 2x2 square
 * matches when its non-skill cubes share a number: MarkGroupCube records matches in cubeMark, and
 * the Set*, Count* and Delete* methods then act on cubes by mark. A rotation lifts cubes of a
 * square into rotationCube, leaves placeholders in the grid and animates them through
 * RotationCube; CubeUpdate drives cube actions, spawning and marker animations each frame, and
 * InitCube(player, layer) must run once before any cube is assigned.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Pritalor
{
	class PritalorCube
	{
		CubeData cubeData;
		/// <summary>
		/// Fixed pool of 69 cubes; an entry whose number is CUBE_BLANK_NUMBER is free, and
		/// cubeInfoListIndex is where the next AssigenCube search starts.
		/// </summary>
		CubeInfo[] cubeInfoList;
		int cubeInfoListIndex;
		/// <summary>
		/// Time since the spawn sound last played; CheckSpawnCube plays it at most once per 0.15 of
		/// accumulated frame time.
		/// </summary>
		float spawnCubeTimer;
		/// <summary>
		/// Number of marker slots; each slot owns four trail sprites and an eight-step zoom and
		/// rotation history.
		/// </summary>
		static int MAX_MARKER = 24;
	
		/// <summary>
		/// Board cells indexed [y, x], null meaning empty. The 2x2 scans read x + 1 and y + 1 for x
		/// and y up to 6, so the board must be at least 8 by 8.
		/// </summary>
		public CubeInfo[,] cubeInfo;
	
		TextureInfo markerTexture;
		/// <summary>
		/// Per marker slot: 0 free, 1 zooming and turning in, 2 holding until markerTimer passes
		/// 1.0 before its sprites are released.
		/// </summary>
		int[] markerStatus;
		float[] markerTimer;
		Sprite[,] markerSprite;
		float[,] markerZoom;
		float[,] markerRot;
		
		bool specialCube;
		/// <summary>
		/// Indexed by cube number 0 to 4; set for a number whose match included a skill cube.
		/// </summary>
		bool[] specialNumber;
		
		/// <summary>
		/// State of the shift register advanced by CubeRand; resetting it to 0 restarts the same
		/// sequence.
		/// </summary>
		public uint cubeRand = 0U;
		/// <summary>
		/// Countdown of spawned cubes; the spawn that brings it to 0 gets type 1.
		/// </summary>
		int reqMultiCube;
		/// <summary>
		/// Last number returned by GetCubeNumber, and how many draws have matched it since the last
		/// reset.
		/// </summary>
		int lastCube;
		int lastCubeCount;

		/// <summary>
		/// Cubes lifted out of the square being rotated, by slot; null for a cell that stays put or
		/// was empty. rotationCubeRate runs from 0 to 1 during a slide and is 1 when idle.
		/// </summary>
		CubeInfo[] rotationCube;
		int rotationCubeX;
		int rotationCubeY;
		float rotationCubeRate;
		/// <summary>
		/// Cell offsets (x, y) of the four slots of a square from its top-left: top-left,
		/// top-right, bottom-right, bottom-left.
		/// </summary>
		int[,] CubeIndex = new int[,]{
			{ 0, 0 }, { 1, 0 }, { 1, 1 }, { 0, 1 } };
		/// <summary>
		/// Per direction and slot, the sprite offset that carries a cube one cell to its next slot:
		/// direction 0 turns clockwise on screen (top-left moves right), direction 1
		/// counterclockwise (top-left moves down). The steps equal the cell spacing used by
		/// GetCubeXPos and GetCubeYPos.
		/// </summary>
		Vector2[,] TargetCubeOffset = new Vector2[,]{
			{ new Vector2(0.185f, 0.0f), new Vector2(0.0f, -0.184f), new Vector2(-0.185f, 0.0f), new Vector2(0.0f, 0.184f) },
			{ new Vector2(0.0f, -0.184f), new Vector2(-0.185f, 0.0f), new Vector2(0.0f, 0.184f), new Vector2(0.185f, 0.0f) } };
		/// <summary>
		/// Per direction and slot, the (x, y) cell where that slot's cube lands, matching
		/// TargetCubeOffset; for direction 0, slot 0 lands at (1, 0), the top-right.
		/// </summary>
		int[,,] CubeMoveIndex = new int[,,]{
			{ { 1, 0 }, { 1, 1 }, { 0, 1 }, { 0, 0 } },
			{ { 0, 1 }, { 0, 0 }, { 1, 0 }, { 1, 1 } } };
		int rotationCubeDirection;

		/// <summary>
		/// Set by MarkGroupCube when a match includes a skill cube; reported by
		/// IsSpecialCubeDelete.
		/// </summary>
		bool deleteSpecialCube;

		public PritalorCube() {
			cubeData = new CubeData();
			cubeInfo = new CubeInfo[PuzzleScene.MSIZE, PuzzleScene.MSIZE];

			markerStatus = new int[MAX_MARKER];
			markerTimer = new float[MAX_MARKER];
			markerSprite = new Sprite[MAX_MARKER, 4];
			markerZoom = new float[MAX_MARKER, 8];
			markerRot = new float[MAX_MARKER, 8];
			
			specialNumber = new bool[5];
			rotationCube = new CubeInfo[4];

			// Pool entries are created once here and reused for the life of the object.
			cubeInfoList = new CubeInfo[69];
			for (int n = 0; n < 69; n++) {
				cubeInfoList[n] = new CubeInfo();
			}
		}
		~PritalorCube() {
		}
		/// <summary>
		/// Frees every pool cube, empties the grid and marker slots, hides the first 256 shared
		/// sprites and resets spawn, rotation and repeat bookkeeping; cubeRand itself is left
		/// unchanged.
		/// </summary>
		public void InitCube() {
			cubeInfoListIndex = 0;
			for (int n = 0; n < 69; n++) {
				cubeInfoList[n].SetCubeNumber(PuzzleScene.CUBE_BLANK_NUMBER);
			}

			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					cubeInfo[y, x] = null;
				}
			}
			for (int n = 0; n < MAX_MARKER; n++) {
				markerStatus[n] = 0;
				markerTimer[n] = 0.0f;
				for (int j = 0; j < 4; j++) {
					markerSprite[n, j] = null;
				}
			}
			cubeData.shareSpriteIndex = 0;
			for (int n = 0; n < 256; n++) {
				cubeData.shareSprite[n].UnSetStatus(Sprite.STATUS_DISPLAY);
			}
			spawnCubeTimer = 0.0f;
			rotationCubeDirection = 0;
			rotationCubeRate = 1.0f;
			reqMultiCube = 0;
			lastCube = 0;
			lastCubeCount = 0;
		}

		/// <summary>
		/// One-time setup: hands the layer to cubeData, loads the marker texture and gives each
		/// pool cube a hidden sprite at priority 880, then resets all state through InitCube().
		/// </summary>
		public void InitCube(PritalorPlayer player, SpriteLayer layer) {
			cubeData.InitCubeData(layer);
			cubeData.pritalorCube = this;
			cubeData.pritalorPlayer = player;
			markerTexture = layer.LoadTexture("game/image/flame05");

			Sprite sprite;
			for (int y = 0; y < 69; y++) {
				sprite = layer.CreateSprite();
				sprite.SetTexture(cubeData.cubeTexture[1]);
				sprite.SetCenter(0.5f, 0.5f);
				sprite.SetPriority(880);
				sprite.UnSetStatus(Sprite.STATUS_CURRENT);
				cubeInfoList[y].cubeSprite = sprite;
			}
			InitCube();
		}
		/// <summary>
		/// Searches the pool circularly from cubeInfoListIndex for a free cube, resets its fields
		/// and sprite, and moves the start index past it so that successive calls spread over the
		/// pool; taking entry 68 wraps the next search to 0. Returns null when all 69 are in use.
		/// </summary>
		public CubeInfo AssigenCube(int num = 0, int color = 0, int type = 0) {
			int index = cubeInfoListIndex;
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[index];
				if (cube.cubeNumber == PuzzleScene.CUBE_BLANK_NUMBER) {
					cube.cubeData = cubeData;
					cube.cubeColor = color;
					cube.cubeType = type;
					cube.cubeMark = 0;
					cube.cubeAction = CubeData.CUBE_ACTION_NORMAL;
					cube.cubeRotTimer = 0.0f;
					cube.cubeTimer = 0.0f;

					cube.SetCubeNumber(num);

					Sprite sprite = cube.cubeSprite;
					sprite.SetOffset(0.0f, 0.0f);
 					sprite.SetPosition(0.0f, 0.0f);
 					sprite.SetScale(1.0f, 1.0f);
 					sprite.SetColor(1.0f, 1.0f, 1.0f, 1.0f);
 					sprite.SetPriority(880);
					sprite.UnSetStatus(Sprite.STATUS_CURRENT);

					index++;
					if(index >= 69){
						index = 0;
					}
					cubeInfoListIndex = index;
					return cube;
				}
				index++;
				if(index >= 69){
					index = 0;
				}
			}
			return null;
		}
		//---------------------------------------------------------------------------
		private int CubeRand() {
			uint bit = 0U;
			uint rand = cubeRand & 0xA7D4;
			// Every masked bit reaches bit 15 once as the value shifts left, so bit counts the set
			// bits; the loop ends once all of them have shifted out.
			while (rand != 0U) {
				if ((rand & 0x8000) != 0U) {
					bit++;
				}
				rand = rand << 1;
			}
			bit = bit & 0x01;
			rand = (cubeRand << 1);
			rand = rand | bit;
			cubeRand = rand ^ 0x01U;
			return (int)cubeRand;
		}
		//---------------------------------------------------------------------------
		private int GetCubeNumber(int num) {
			int cube;
			int count = 0;
			while (true) {
				cube = (int)((ulong)(CubeRand()) % (uint)(num));
				cube++;
				if (lastCube == cube) {
					lastCubeCount++;
					if (lastCubeCount >= 24) {
						cubeRand = 0;
						lastCubeCount = 0;
						// This restart does not use up either of the two redraws.
						continue;
					}
				}
				if (lastCube == cube && count <= 1) {
					count++;
				} else {
					lastCube = cube;
					break;
				}
			}
			return cube;
		}
		//---------------------------------------------------------------------------
		public void ReqMultiCube(int num = 1) {
			reqMultiCube = 1 + (int)((uint)(CubeRand()) % ((uint)num));
		}
		//---------------------------------------------------------------------------
		public CubeInfo GetStayCube() {
			float rotTimer = 0.0f;
			ulong counter = 0;
			CubeInfo[] cube = new CubeInfo[64];
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo tmpCube = cubeInfo[y, x];
					if(tmpCube != null){
						if (tmpCube.cubeNumber > 0 &&
							tmpCube.cubeNumber < 5 &&
							tmpCube.cubeColor == PuzzleScene.CUBE_COLOR_GRAY &&
							tmpCube.cubeType != PuzzleScene.CUBE_TYPE_SKILL &&
							tmpCube.cubeAction == CubeData.CUBE_ACTION_NORMAL &&
							tmpCube.cubeRotTimer >= rotTimer) {
							if (tmpCube.cubeRotTimer > rotTimer) {
								counter = 0;
								rotTimer = tmpCube.cubeRotTimer;
							}
							cube[counter] = tmpCube;
							counter++;
						}
					}
				}
			}
			if (counter == 0) {
				return null;
			}
			ulong ransu = ((ulong)(CubeRand()));
			ransu %= counter;
			return cube[ransu];
		}
		//---------------------------------------------------------------------------
		public void CubeMarkClear() {
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo tmpCube = cubeInfo[y, x];
					if(tmpCube != null)	tmpCube.cubeMark = 0;
				}
			}
			specialCube = false;
			for (int n = 0; n < 5; n++) {
				specialNumber[n] = false;
			}
			deleteSpecialCube = false;
		}
		//---------------------------------------------------------------------------
		public int MarkGroupCube() {
			int total = 0;
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo cube = cubeInfo[y, x];
					if (cube != null) {
						if (cube.cubeMark != 0) {
							cube.cubeMark = -1;
						}
					}
				}
			}
			specialCube = false;
			for (int n = 0; n < 5; n++) {
				specialNumber[n] = false;
			}
			for (int y = 0; y < 7; y++) {
				for (int x = 0; x < 7; x++) {
					CubeInfo[] tmpCube = new CubeInfo[4];
					tmpCube[0] = cubeInfo[y, x];
					tmpCube[1] = cubeInfo[y, x + 1];
					tmpCube[2] = cubeInfo[y + 1, x + 1];
					tmpCube[3] = cubeInfo[y + 1, x];
					bool stat = true;
					for (int n = 0; n < 4; n++) {
						// Empty cells, number-0 cubes and rotation placeholders (CUBE_NEXT_NUMBER)
						// never form a square.
						if (tmpCube[n] == null || tmpCube[n].cubeNumber == 0 || tmpCube[n].cubeNumber == PuzzleScene.CUBE_NEXT_NUMBER) {
							stat = false;
							break;
						}
					}
					// A square made only of cubes from an earlier pass is skipped, so a cube
					// reaches -2 only when a square that also holds a fresh cube reuses it.
					if (stat) {
						stat = false;
						for (int n = 0; n < 4; n++) {
							if (tmpCube[n].cubeMark >= 0) {
								stat = true;
							}
						}
					}
					if (stat) {
						int number;
						bool special = false;
						bool vanish = true;
						// number comes from the first non-skill cube, and skill cubes act as
						// wildcards; if all four are skill cubes, number stays 0 and the square
						// still matches.
						if (tmpCube[0].cubeType == PuzzleScene.CUBE_TYPE_SKILL) {
							number = 0;
						} else {
							number = tmpCube[0].cubeNumber;
						}
						for (int n = 0; n < 4; n++) {
							if (tmpCube[n].cubeType == PuzzleScene.CUBE_TYPE_SKILL) {
								special = true;
							} else {
								if (number == 0 && tmpCube[n].cubeType != PuzzleScene.CUBE_TYPE_SKILL) {
									number = tmpCube[n].cubeNumber;
								}
								if (tmpCube[n].cubeNumber == number) {
								} else {
									vanish = false;
									break;
								}
							}
						}
						if (vanish) {
							for (int n = 0; n < 4; n++) {
								if (tmpCube[n].cubeMark == 0) {
									tmpCube[n].cubeMark = 1;
									total++;
								} else if (tmpCube[n].cubeMark < 0) {
									tmpCube[n].cubeMark = -2;
								}
							}
							if (special) {
								specialCube = true;
								// specialNumber has five slots, so number must be 0 to 4 here; an
								// all-skill square sets slot 0, which the loop below never visits.
								specialNumber[number] = true;
								deleteSpecialCube = true;
							}
						}
					}
				}
			}
			// A match containing a skill cube also marks every other unmarked cube of that number
			// on the board; these extra marks are not added to total.
			if (specialCube) {
				for (int n = 1; n < 5; n++) {
					if (IsSpecialNumber(n)) {
						MarkFieldCube(n);
					}
				}
			}
			return total;
		}
		/// <summary>
		/// Applies the same test as MarkGroupCube to the square whose top-left is (x, y), without
		/// changing any mark.
		/// </summary>
		private bool IsGroupCube(int x, int y) {
			CubeInfo[] tmpCube = new CubeInfo[4];
			tmpCube[0] = cubeInfo[y, x];
			tmpCube[1] = cubeInfo[y, x + 1];
			tmpCube[2] = cubeInfo[y + 1, x + 1];
			tmpCube[3] = cubeInfo[y + 1, x];
			bool stat = true;
			for (int n = 0; n < 4; n++) {
				if (tmpCube[n] == null || tmpCube[n].cubeNumber == 0 || tmpCube[n].cubeNumber == PuzzleScene.CUBE_NEXT_NUMBER) {
					stat = false;
					break;
				}
			}
			if (stat) {
				stat = false;
				for (int n = 0; n < 4; n++) {
					if (tmpCube[n].cubeMark >= 0) {
						stat = true;
					}
				}
			}
			if (stat) {
				int number;
				bool vanish = true;
				if (tmpCube[0].cubeType == PuzzleScene.CUBE_TYPE_SKILL) {
					number = 0;
				} else {
					number = tmpCube[0].cubeNumber;
				}
				for (int n = 0; n < 4; n++) {
					if (tmpCube[n].cubeType == PuzzleScene.CUBE_TYPE_SKILL) {
					} else {
						if (number == 0 && tmpCube[n].cubeType != PuzzleScene.CUBE_TYPE_SKILL) {
							number = tmpCube[n].cubeNumber;
						}
						if (tmpCube[n].cubeNumber == number) {
						} else {
							vanish = false;
							break;
						}
					}
				}
				if (vanish) {
					return true;
				}
			}
			return false;
		}
		//---------------------------------------------------------------------------
		public bool IsGroupCube() {
			for (int y = 0; y < 7; y++) {
				for (int x = 0; x < 7; x++) {
					if (IsGroupCube(x, y)) {
						return true;
					}
				}
			}
			return false;
		}
		//---------------------------------------------------------------------------
		public void MarkFieldCube(int num) {
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo cube = cubeInfo[y, x];
					if (cube != null &&
						cube.IsAvailCube() &&
						cube.cubeNumber == num &&
						cube.cubeMark == 0) {
						cube.cubeMark = 1;
					}
				}
			}
		}
		//---------------------------------------------------------------------------
		public void DeleteMarkCube(int mark = -1) {
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo cube = cubeInfo[y, x];
					if (cube != null && cube.cubeMark == mark) {
						cubeInfo[y, x] = null;
						cube.SetCubeNumber(PuzzleScene.CUBE_BLANK_NUMBER);
					}
				}
			}
		}
		//---------------------------------------------------------------------------
		public bool CheckCubeAction(int action = -1) {
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube() &&
					(cube.cubeAction == action || (action == -1 && cube.cubeAction != CubeData.CUBE_ACTION_NORMAL))) {
					return true;
				}
			}
			return false;
		}
		//---------------------------------------------------------------------------
		//---------------------------------------------------------------------------
		public void ChangeNewMarkCubeType(int type = 0) {
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube() && cube.cubeMark > 0) {
					cube.ChangeCubeColor(type);
				}
			}
		}
		//---------------------------------------------------------------------------
		public void SetNewMarkCubeTimer(float timer = 0.0f) {
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube() && cube.cubeMark > 0) {
					cube.cubeActionTimer = timer;
				}
			}
		}
		//---------------------------------------------------------------------------
		private void SetCubeAction(int action = 0, bool retry = true) {
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube()) {
					cube.SetCubeAction(action, retry);
				}
			}
		}
		//---------------------------------------------------------------------------
		public void SetMarkCubeAction(int mark, int action = 0, bool retry = true) {
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube() && cube.cubeMark == mark) {
					cube.SetCubeAction(action, retry);
				}
			}
		}
		//---------------------------------------------------------------------------
		private void SetMarkNumCubeAction(int num, int mark, int action = 0, bool retry = true) {
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube() && cube.cubeNumber == num && cube.cubeMark == mark) {
					cube.SetCubeAction(action, retry);
				}
			}
		}
		//---------------------------------------------------------------------------
		private void SetFieldMarkNumCubeAction(int num, int mark, int action = 0, bool retry = true) {
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo cube = cubeInfo[y, x];
					if (cube != null &&
						cube.IsAvailCube() &&
						cube.cubeNumber == num &&
						cube.cubeMark == mark) {
						cube.SetCubeAction(action, retry);
					}
				}
			}
		}
		//---------------------------------------------------------------------------
		public void SetNewMarkCubeAction(int action = 0, bool retry = true) {
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube() && cube.cubeMark > 0) {
					cube.SetCubeAction(action, retry);
				}
			}
		}
		//---------------------------------------------------------------------------
		private void SetNewMarkNumCubeAction(int num, int action = 0, bool retry = true) {
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube() && cube.cubeNumber == num && cube.cubeMark > 0) {
					cube.SetCubeAction(action, retry);
				}
			}
		}
		//---------------------------------------------------------------------------
		public void SetNewMarkCubeMarker(int direction = 0) {
			for (int y = 0; y < 7; y++) {
				for (int x = 0; x < 7; x++) {
					if (IsGroupCube(x, y)) {
						for (int n = 0; n < MAX_MARKER; n++) {
							if (markerStatus[n] == 0) {
								markerStatus[n] = 1;
								markerTimer[n] = 0.0f;
								for (int m = 0; m < 8; m++) {
									markerZoom[n, m] = 0.0f;
									markerRot[n, m] = 0.0f;
								}
								markerZoom[n, 0] = 2.0f;
								if (direction == 0) {
									markerRot[n, 0] = 3.14f;
								} else {
									markerRot[n, 0] = -3.14f;
								}
								float zoom = 1.0f;
								for (int m = 0; m < 4; m++) {
									Sprite sprite = cubeData.AssigenSprite();
									sprite.SetTexture(markerTexture);
									sprite.SetCenter(0.5f, 0.5f);
									sprite.SetPriority(940);
									sprite.SetScale(markerZoom[n, 0], markerZoom[n, 0]);
									sprite.SetRotate(markerRot[n, 0]);
									sprite.SetColor(1.0f, 1.0f, 1.0f, zoom);
									zoom -= 0.25f;
									// Half a cell right and down from the top-left cube's centre
									// is the centre of the square.
									sprite.SetPosition(GetCubeXPos(x) + 0.0925f, GetCubeYPos(y) - 0.092f);
									markerSprite[n, m] = sprite;
								}
								break;
							}
						}
					}
				}
			}
		}
		//---------------------------------------------------------------------------
		public int CountNewMarkCubeColor(int color = 0) {
			int count = 0;
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube() &&
					cube.cubeMark > 0 &&
					cube.cubeType == PuzzleScene.CUBE_TYPE_NORMAL &&
					cube.cubeColor == color) {
					count++;
				}
			}
			return count;
		}
		//---------------------------------------------------------------------------
		public int CountNewMarkCubeType(int type = 0) {
			int count = 0;
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube() &&
					cube.cubeMark > 0 &&
					cube.cubeType == type) {
					count++;
				}
			}
			return count;
		}
		//---------------------------------------------------------------------------
		public int CountMarkCube(int mark, int type = 0) {
			int count = 0;
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (type == PuzzleScene.CUBE_TYPE_SKILL) {
					if (cube.IsAvailCube() &&
						cube.cubeMark == mark && cube.cubeType == PuzzleScene.CUBE_TYPE_SKILL) {
						count++;
					}
				} else {
					if (cube.IsAvailCube() &&
						cube.cubeMark == mark && cube.cubeType != PuzzleScene.CUBE_TYPE_SKILL && cube.cubeColor == type) {
						count++;
					}
				}
			}
			return count;
		}
		//---------------------------------------------------------------------------
		public void CubeUpdate() {
			float secPerFrame = Environ.GetSecPerFrame(1.0f);
			for (int n = 0; n < 69; n++) {
				CubeInfo cube = cubeInfoList[n];
				if (cube.IsAvailCube()) {
					cube.CubeAction();
					if (cube.cubeColor == PuzzleScene.CUBE_COLOR_GRAY) {
						cube.cubeRotTimer += secPerFrame;
					}
				}
			}
			CheckSpawnCube();
			MarkerUpdate();
		}
		//---------------------------------------------------------------------------
		private void MarkerUpdate() {
			for (int n = 0; n < MAX_MARKER; n++) {
				if (markerStatus[n] == 1) {
					for (int m = 7; m > 0; m--) {
						markerZoom[n, m] = markerZoom[n, m - 1];
						markerRot[n, m] = markerRot[n, m - 1];
					}
					float zoom = markerZoom[n, 0];
					zoom -= 1.0f / (Environ.GetFramePerSec(0.225f));
					if (zoom < 1.0f) {
						zoom = 1.0f;
					}
					markerZoom[n, 0] = zoom;
					float rot = markerRot[n, 0];
					if (rot > 0.0f) {
						rot -= 3.14f / (Environ.GetFramePerSec(0.225f));
						if (rot < 0.0f) rot = 0.0f;
					} else if (rot < 0.0f) {
						rot += 3.14f / (Environ.GetFramePerSec(0.225f));
						if (rot > 0.0f) rot = 0.0f;
					}
					markerRot[n, 0] = rot;
					for (int m = 0; m < 4; m++) {
						markerSprite[n, m].SetScale(markerZoom[n, m * 2], markerZoom[n, m * 2]);
						markerSprite[n, m].SetRotate(markerRot[n, m * 2]);
					}
					if (markerSprite[n, 3].GetScale().X == 1.0f) {
						markerStatus[n]++;
					}
				} else if (markerStatus[n] == 2) {
					markerTimer[n] += Environ.GetSecPerFrame(1.0f);
					if (markerTimer[n] > 1.0f) {
						for (int m = 0; m < 4; m++) {
							markerSprite[n, m].UnSetStatus(Sprite.STATUS_USE);
						}
						markerStatus[n] = 0;
					}
				}
			}

		}

		//---------------------------------------------------------------------------
		private void CheckSpawnCube() {
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo cube = cubeInfo[y, x];
					if (cube != null && cube.cubeAction == CubeData.CUBE_ACTION_NEXT_SELECT_LOOP) {
						if (spawnCubeTimer > (0.15f)) {
							Sound.PlaySound(0, "SE_cube_app");
							spawnCubeTimer = 0.0f;
						}
						CubeInfo newCube = GetNextCube();
						newCube.SetCubeAction(CubeData.CUBE_ACTION_INIT, true);
						newCube.cubeCounter = newCube.cubeNumber;
						newCube.cubeNumber = 0;
						newCube.cubeActionTimer = cube.cubeActionTimer;
						newCube.cubeRotTimer = cube.cubeRotTimer;
						newCube.cubeSprite.SetPosition(GetCubeXPos(x), GetCubeYPos(y));
						cubeInfo[y, x] = newCube;
						cube.SetCubeNumber(PuzzleScene.CUBE_BLANK_NUMBER);
					}
				}
			}
			spawnCubeTimer += Environ.GetSecPerFrame(1.0f);
		}
		//---------------------------------------------------------------------------
		public float GetCubeXPos(int x) {
			return -0.649f + (0.185f * x);
		}
		//---------------------------------------------------------------------------
		public float GetCubeYPos(int y) {
			return 0.711f - (0.184f * y);
		}
		//---------------------------------------------------------------------------
		private void DispCubeInfo() {
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo cube = cubeInfo[y, x];
					if (cube != null && cube.cubeNumber > 0) {
						cube.cubeSprite.SetPosition(GetCubeXPos(x), GetCubeYPos(y));
						cube.cubeSprite.SetStatus(Sprite.STATUS_CURRENT);
					}
				}
			}
		}
		//---------------------------------------------------------------------------
		public bool IsRotationCube(int x, int y) {
			int notRotate = 0;
			int stable = 0;
			int vanish = 0;
			for (int n = 0; n < 4; n++) {
				CubeInfo cube = cubeInfo[y + CubeIndex[n, 1], x + CubeIndex[n, 0]];
				if (cube != null && cube.cubeColor == PuzzleScene.CUBE_COLOR_BLACK && cube.cubeAction != CubeData.CUBE_ACTION_BLACK_GY) {
					vanish++;
				} else if (cube != null && (cube.cubeColor == 2 || cube.cubeColor == 3 || cube.cubeMark != 0)) {
					stable++;
				} else if (cube == null || cube.cubeAction == CubeData.CUBE_ACTION_NEXT_SELECT || cube.cubeAction == CubeData.CUBE_ACTION_NEXT_SELECT_LOOP ) {
					notRotate++;
				} else if (cube != null && (cube.cubeColor == PuzzleScene.CUBE_COLOR_GRAY || cube.cubeAction == CubeData.CUBE_ACTION_BLACK_GY)) {
					return true;
				}
			}
			if (vanish == 4 || stable + notRotate == 4) {
				return false;
			}
			return true;
		}
		//---------------------------------------------------------------------------
		public int InitRotationCube(int x, int y, int direction) {
			int prize = 0;
			if (IsRotationCube(x, y)) {
				prize = 1;
				for (int n = 0; n < 4; n++) {
					CubeInfo tmpCube = cubeInfo[y + CubeIndex[n, 1], x + CubeIndex[n, 0]];
					if (tmpCube == null || (tmpCube.cubeMark == 0 && (tmpCube.cubeColor == PuzzleScene.CUBE_COLOR_GRAY || tmpCube.cubeColor == PuzzleScene.CUBE_COLOR_BLACK)) || tmpCube.cubeNumber == 0 || tmpCube.cubeMark == 0) {
						cubeInfo[y + CubeIndex[n, 1], x + CubeIndex[n, 0]] = AssigenCube(PuzzleScene.CUBE_NEXT_NUMBER);
						if (tmpCube != null && (tmpCube.cubeNumber != 0 || tmpCube.cubeAction == CubeData.CUBE_ACTION_INIT)) {
							if (tmpCube.cubeType == 1 && tmpCube.cubeNumber != 0) {
								prize = 2;
								if (direction == 0) {
									tmpCube.SetCubeAction(CubeData.CUBE_ACTION_CHANGE_NEXT, true);
								} else {
									tmpCube.SetCubeAction(CubeData.CUBE_ACTION_CHANGE_BACK, true);
								}
							}
							tmpCube.cubeSprite.SetPriority(900);
							tmpCube.cubeRotTimer = 0.0f;
						}
					} else {
						tmpCube = null;
					}
					rotationCube[n] = tmpCube;
				}
				rotationCubeX = x;
				rotationCubeY = y;
				rotationCubeRate = 0.0f;
				rotationCubeDirection = direction;
			} else {
				rotationCubeRate = 1.0f;
			}
			return prize;
		}
		//---------------------------------------------------------------------------
		public bool RotationCube() {
			rotationCubeRate += (1.0f / Environ.GetFramePerSec(0.125f));
			if (rotationCubeRate > 1.0f) rotationCubeRate = 1.0f;
			for (int n = 0; n < 4; n++) {
				CubeInfo tmpCube = rotationCube[n];
				if (tmpCube != null) {
					tmpCube.cubeSprite.SetOffset(TargetCubeOffset[rotationCubeDirection, n] * rotationCubeRate);
				}
			}
			if (rotationCubeRate == 1.0f) {
				// The lifted cubes are copied out and the slots cleared first, so a cube moved
				// into a later slot below is not handled twice in this pass.
				CubeInfo[] oldCube = new CubeInfo[4];
				for (int n = 0; n < 4; n++) {
					oldCube[n] = rotationCube[n];
					rotationCube[n] = null;
				}
				for (int n = 0; n < 4; n++) {
					CubeInfo tmpCube = oldCube[n];
					if (tmpCube != null) {
						int x = rotationCubeX + CubeMoveIndex[rotationCubeDirection, n, 0];
						int y = rotationCubeY + CubeMoveIndex[rotationCubeDirection, n, 1];
						tmpCube.cubeSprite.SetPosition(GetCubeXPos(x), GetCubeYPos(y));
						tmpCube.cubeSprite.SetOffset(0, 0);
						if (cubeInfo[y, x] != null && cubeInfo[y, x].cubeNumber == PuzzleScene.CUBE_NEXT_NUMBER) {
							cubeInfo[y, x].SetCubeNumber(PuzzleScene.CUBE_BLANK_NUMBER);
							if (tmpCube.cubeNumber != 0 || tmpCube.cubeAction == CubeData.CUBE_ACTION_INIT) {
								tmpCube.cubeSprite.SetPriority(880);
							}
							cubeInfo[y, x] = tmpCube;
						} else {
							int tmpN;
							if (rotationCubeDirection == 0) {
								// For direction 0, a cube from slot 0 that finds a fixed cube at
								// the top-right becomes slot 1 and next slides to the
								// bottom-right.
								tmpN = n + 1;
								if (tmpN >= 4) tmpN = 0;
								if (tmpCube.cubeType == 1 && tmpCube.cubeNumber != 0) {
									tmpCube.SetCubeAction(CubeData.CUBE_ACTION_CHANGE_NEXT, true);
								}
							} else {
								tmpN = n - 1;
								if (tmpN < 0) tmpN = 3;
								if (tmpCube.cubeType == 1 && tmpCube.cubeNumber != 0) {
									tmpCube.SetCubeAction(CubeData.CUBE_ACTION_CHANGE_BACK, true);
								}
							}
							rotationCube[tmpN] = tmpCube;
							rotationCubeRate = 0.0f;
						}
					}
				}
				// Placeholders still left, such as one in a cell whose incoming neighbour was
				// empty, are freed and their cells emptied.
				if (rotationCubeRate == 1.0f) {
					for (int n = 0; n < 4; n++) {
						int x = rotationCubeX + CubeMoveIndex[rotationCubeDirection, n, 0];
						int y = rotationCubeY + CubeMoveIndex[rotationCubeDirection, n, 1];
						if (cubeInfo[y, x] != null && cubeInfo[y, x].cubeNumber == PuzzleScene.CUBE_NEXT_NUMBER) {
							cubeInfo[y, x].SetCubeNumber(PuzzleScene.CUBE_BLANK_NUMBER);
							cubeInfo[y, x] = null;
						}
					}
				}
			}
			return IsRotationCube();
		}
		//---------------------------------------------------------------------------
		public bool IsRotationCube() {
			return !(rotationCubeRate == 1.0f);
		}
		//---------------------------------------------------------------------------
		private float GetRotationRate() {
			return rotationCubeRate;
		}
		//---------------------------------------------------------------------------
		public bool IsSpecialNumber(int num) {
			return specialNumber[num];
		}
		//---------------------------------------------------------------------------
		public bool IsGameOver() {
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					if (cubeInfo[y, x] == null || cubeInfo[y, x].cubeColor != PuzzleScene.CUBE_COLOR_BLACK || cubeInfo[y, x].cubeAction == CubeData.CUBE_ACTION_BLACK_GY) {
						return false;
					}
				}
			}
			return true;
		}

		//---------------------------------------------------------------------------
		public bool IsAllDelete() {
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					if (cubeInfo[y, x] != null && cubeInfo[y, x].cubeMark > -1) {
						return false;
					}
				}
			}
			return true;
		}
		//---------------------------------------------------------------------------
		public bool IsSpecialCubeDelete() {
			return deleteSpecialCube;
		}
		
		//---------------------------------------------------------------------------
		public void InitFieldCube(INITIAL_CUBE cube = null) {
			for (int y = 0; y < PuzzleScene.MSIZE; y++) {
				for (int x = 0; x < PuzzleScene.MSIZE; x++) {
					CubeInfo tmpCube;
					if (cube != null) {
						int tmp = cube.field[y, x];
						if (tmp == 0) {
							cubeInfo[y, x] = null;
							tmpCube = null;
						} else {
							int type = (tmp & 0xFF0000) >> 16;
							int attr = (tmp & 0xFF00) >> 8;
							tmp = tmp & 0xFF;
							tmpCube = AssigenCube(tmp, attr, type);
							cubeInfo[y, x] = tmpCube;
						}
					} else {
						tmpCube = AssigenCube(GetCubeNumber(PuzzleScene.MAX_CUBE));
						cubeInfo[y, x] = tmpCube;
						for (int n = 0; n <= 4; n++) {
							// After four rerolls the last number is kept even if it still
							// completes a square.
							if (!IsGroupCube() || n == 4) {
								// The rerolls write cubeNumber directly; SetCubeNumber runs once
								// with the number that is kept.
								tmpCube.SetCubeNumber(tmpCube.cubeNumber);
								break;
							}
							tmpCube.cubeNumber = GetCubeNumber(PuzzleScene.MAX_CUBE);
						}
	
					}
					if (tmpCube != null) {
						tmpCube.cubeSprite.SetPosition(GetCubeXPos(x), GetCubeYPos(y));
						if(tmpCube.cubeNumber > 0){
							tmpCube.cubeSprite.SetStatus(Sprite.STATUS_CURRENT);
						}
					}
				}
			}
			// Clears the repeat history so the first spawned cube is drawn independently of the
			// board fill.
			lastCube = 0;
			lastCubeCount = 0;
	
		}
		//---------------------------------------------------------------------------
		public void SetWaitingFieldCube() {
			float cubeAnime = 2.0f;
			for (int n = 0; n < PuzzleScene.MSIZE; n++) {
				for (int m = 0; m < PuzzleScene.MSIZE; m++) {
					if (cubeInfo[n, m] == null) {
						CubeInfo tmpCube = AssigenCube();
						tmpCube.cubeSprite.SetPosition(GetCubeXPos(m), GetCubeYPos(n));
						tmpCube.cubeAnime = cubeAnime;
						tmpCube.cubeActionTimer = 0.0f;
						tmpCube.SetCubeAction(CubeData.CUBE_ACTION_NEXT_SELECT, true);
						cubeInfo[n, m] = tmpCube;
					}
					cubeAnime += 0.03f;
				}
			}
		}
	
		//---------------------------------------------------------------------------
		private CubeInfo GetNextCube() {
			int type = 0;
			if (reqMultiCube > 0) {
				reqMultiCube--;
				if (reqMultiCube == 0) {
					type = 1;
				}
			}
			return AssigenCube(GetCubeNumber(PuzzleScene.MAX_CUBE), 0, type);
		}

	}
}
