/*
 * Drives two on-screen characters, Aoyama and Akasaka, plus a pool of homing energy-ball sprites,
 * all reacting to the bit flags a PritalorPlayer publishes in gameAction. The constructor
 * registers a sleeping parent task and two child tasks whose procedures, CharacterAoyama and
 * CharacterAkasaka, each run a status switch in which the task counter sequences the steps and the
 * task timer measures waits. InitCharacter(player, layer) must run first: it loads textures and
 * creates the sprites and the 64-sprite pool, then calls the parameterless InitCharacter, which
 * can also be called alone later to reset both characters to INIT. The two procedures share
 * waitMotion, akasakaDown and the ball slots. SetEnergyBall is the public way to launch balls,
 * Akasaka's presence check switches it into an inhale status, and DispEnergyBall runs at the end
 * of each Akasaka pass, flying the balls toward energyBallTarget and freeing them on arrival.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Math = Sce.PlayStation.HighLevel.GameEngine2D.Base.Math;

namespace Pritalor
{
    class PritalorCharacter : Task
    {
        /// <summary>
        /// Supplies everything both characters react to: the gameAction bit flags, the combo count,
        /// the danger and mode checks, and voice playback. It is set only by
        /// InitCharacter(pritalor, layer), so every task procedure needs that call to have run
        /// first.
        /// </summary>
        private PritalorPlayer pritalorPlayer;
        /// <summary>
        /// Latch for the ALL_DELETE bit. CharacterAkasaka sets it to 1 on every pass where the bit
        /// is seen. Besides the two-argument InitCharacter, only the entry pass of INHALE3 clears
        /// it, so a bit seen while no ball is flying is remembered until the next inhale. The
        /// parameterless InitCharacter leaves it alone.
        /// </summary>
        private int allDelete;
        /// <summary>
        /// Slot where AssigenSprite starts its next search. After each successful call it points
        /// just past the sprite handed out, wrapping from 63 back to 0.
        /// </summary>
        private int spriteListIndex;
        /// <summary>
        /// Size of both the effect sprite pool and the energy-ball slot table, so at most 64 balls
        /// can fly at once, and never more than the pool has free sprites.
        /// </summary>
        private const int SPRITE_LIST_NUM = 64;
        /// <summary>
        /// Exclusive upper bound for rand(), which therefore returns 0 to 32766. Callers reduce the
        /// result with %, for example rand() % 2 to pick one of two voices.
        /// </summary>
        private const int MAX_RAND = 32767;
        private const float WALK_IN_INTERVAL = 1.29f;

        /// <summary>
        /// Status values for the Aoyama task, cast to int for Task.SetStatus and back again for the
        /// switch in CharacterAoyama. INIT moves straight to STAND, and STAND, WAIT_MOTION,
        /// PLEASED2 and OPERATION lead back to STAND; PLEASED does so only in some cases. DOWN and
        /// DOWN2 hold their final pose until an event at the top of CharacterAoyama, or a reset,
        /// sets a new status.
        /// </summary>
        enum CharacterAoyamaStatus
        {
            INIT,
            STAND,
            WAIT_MOTION,
            PLEASED,
            PLEASED2,
            DOWN,
            DOWN2,
            OPERATION,
            END
        }

        /// <summary>
        /// CharacterAkasaka does arithmetic on these values, so their order is part of the logic.
        /// WAIT_MOTION to WAIT_MOTION4 must stay four consecutive values for WAIT_MOTION + rand() %
        /// 4, and DOWN2 must directly follow DOWN for DOWN + akasakaDown. INIT is left through
        /// SetNextStatus, and STAND is the next value in the list.
        /// </summary>
        enum CharacterAkasakaStatus
        {
            INIT,
            STAND,
            WAIT_MOTION,
            WAIT_MOTION2,
            WAIT_MOTION3,
            WAIT_MOTION4,
            INHALE,
            INHALE2,
            INHALE3,
            STRESS,
            DOWN,
            DOWN2,
            END
        }

        /// <summary>
        /// Base screen positions of the two characters. Both share the same Y, with Aoyama at
        /// negative X and Akasaka at positive X. Overlay sprites, ball targets and resets are all
        /// placed relative to these values.
        /// </summary>
        private const float AOYAMA_OFFSET_X = -1.25f;
        private const float AOYAMA_OFFSET_Y = -0.975f;
        private const float AKASAKA_OFFSET_X = 1.20f;
        private const float AKASAKA_OFFSET_Y = -0.975f;
        /// <summary>
        /// Layer passed to the two-argument InitCharacter. It loads every texture and creates every
        /// sprite, including the 64 pool sprites.
        /// </summary>
        private SpriteLayer spriteLayer;
        /// <summary>
        /// Each character has a body sprite (aoyamaSprite, akasakaSprite, priority 950) and an
        /// overlay sprite (the 2 variants, priority 960). The overlay starts hidden and is shown
        /// only by the statuses that need the extra layer.
        /// </summary>
        private Sprite aoyamaSprite;
        private Sprite aoyamaSprite2;
        private Sprite akasakaSprite;
        private Sprite akasakaSprite2;
        /// <summary>
        /// Loaded textures, indexed the same way as AoyamaTextureList and AkasakaTextureList, and
        /// entries whose path is null stay null. The arrays have 32 slots while the lists have 24
        /// and 16 entries, so the tail past each list also stays null.
        /// </summary>
        private TextureInfo[] aoyamaTexture = new TextureInfo[32];
        private TextureInfo[] akasakaTexture = new TextureInfo[32];
        private TextureInfo energyBrightTexture;
        private TextureInfo energyBallTexture;
        /// <summary>
        /// Pool of reusable sprites handed out by AssigenSprite. A sprite is free while its
        /// STATUS_USE flag is clear.
        /// </summary>
        private Sprite[] spriteList = new Sprite[SPRITE_LIST_NUM];
        /// <summary>
        /// Energy balls in flight, each one a reference to a pool sprite; a null slot is free. A
        /// ball's slot here is independent of its position in spriteList.
        /// </summary>
        private Sprite[] energyBallSprite = new Sprite[SPRITE_LIST_NUM];
        /// <summary>
        /// Shared by both task procedures. Each INIT case sets it true, and the TIME_UP, CLEAR,
        /// AHST, LOSE and START branches clear it. While it is false, Aoyama's STAND never enters
        /// WAIT_MOTION and Akasaka's STAND never starts idle motions or STRESS, until an INIT
        /// status sets it again.
        /// </summary>
        private bool waitMotion;
        /// <summary>
        /// Written only on the entry pass of PLEASED and read at that case's counter 3.
        /// </summary>
        private bool aoyamaNext;
        /// <summary>
        /// Counts completed idle rounds in Aoyama's STAND. The third round decides whether to start
        /// WAIT_MOTION.
        /// </summary>
        private int aoyamaWaitCount;
        /// <summary>
        /// Written as 0 or 1 by CharacterAoyama on a START event, and reset to 0 by InitCharacter.
        /// CharacterAkasaka adds it to DOWN to choose DOWN or DOWN2, and Aoyama's DOWN2 picks its
        /// delayed voice from it, so the two characters' reactions to a START are paired.
        /// </summary>
        private int akasakaDown;
        /// <summary>
        /// Point that DispEnergyBall steers every ball toward. It is set only when Akasaka is
        /// switched into an INHALE status, with its Y chosen by combo strength, and it stays
        /// unchanged while Akasaka keeps inhaling.
        /// </summary>
        private Vector2 energyBallTarget;
        private Random characterRandom = new Random();

        /// <summary>
        /// Returns 0 to 32766 from the instance's single Random.
        /// </summary>
        private int rand()
        {
            return characterRandom.Next(MAX_RAND);
        }

        /// <summary>
        /// Hands out the next free pool sprite, searching round-robin from spriteListIndex across
        /// all 64 slots. The sprite found has its position, offset, center, scale, rotation, blend,
        /// color, frame and spriteSpeed reset and STATUS_USE set, so callers start from a known
        /// state. It returns null, leaving spriteListIndex unchanged, when every sprite is in use.
        /// Example: with spriteListIndex at 62 and slots 62 and 63 busy, the loop checks 62 and 63,
        /// then wraps to 0; if slot 0 is free it is returned and spriteListIndex becomes 1.
        /// </summary>
        private Sprite AssigenSprite()
        {
            int index = this.spriteListIndex;
            for (int i = 0; i < SPRITE_LIST_NUM; i++)
            {
                Sprite sprite = this.spriteList[index];
                if (sprite.GetStatus(Sprite.STATUS_USE) == 0)
                {
                    sprite.SetPosition(0.0f, 0.0f);
                    sprite.SetOffset(0.0f, 0.0f);
                    // The center goes back to (0, 0), not the (0.5, 0.5) set when the pool was
                    // created, so users such as SetEnergyBall set their own center.
                    sprite.SetCenter(0.0f, 0.0f);
                    sprite.SetScale(1.0f, 1.0f);
                    sprite.SetRotate(0.0f);
                    sprite.SetBlendFunc(Sce.PlayStation.Core.Graphics.BlendFuncFactor.SrcAlpha, Sce.PlayStation.Core.Graphics.BlendFuncFactor.OneMinusSrcAlpha);
                    sprite.SetColor(1.0f, 1.0f, 1.0f, 1.0f);
                    sprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                    // spriteSpeed.Z is the homing speed in DispEnergyBall, so zeroing it makes
                    // each ball start with no pull toward the target.
                    sprite.spriteSpeed = new Vector3(0.0f, 0.0f, 0.0f);
                    sprite.SetStatus(Sprite.STATUS_USE);

                    // Moves the start point past the sprite just taken, so the next call begins
                    // its search at the following slot.
                    index++;
                    if (index >= SPRITE_LIST_NUM)
                    {
                        index = 0;
                    }
                    this.spriteListIndex = index;
                    return sprite;
                }

                // Wraps the index so that the loop covers each of the 64 slots exactly once.
                index++;
                if (index >= SPRITE_LIST_NUM)
                {
                    index = 0;
                }
            }
            return null;
        }

        /// <summary>
        /// Paths for Aoyama's textures, matched index for index with AoyamaTextureDivideList and
        /// aoyamaTexture. Code refers to these textures by position: 0 and 1 for STAND, 2 for
        /// WAIT_MOTION, 5 to 8 for OPERATION, 11 to 13 for PLEASED, 14 to 19 for PLEASED2, 21 to 23
        /// for DOWN and DOWN2. Inserting or removing an entry therefore shifts every use. Null
        /// entries are skipped when loading.
        /// </summary>
        private string[] AoyamaTextureList = new string[] {
            "game/image/pepe_std_a_01",
            "game/image/pepe_std_a_02",
            "game/image/pepe_wit_a_01",

            null,
            null,

            "game/image/pepe_opr_a_01",
            "game/image/pepe_opr_b_01",
            "game/image/pepe_opr_c_01",
            "game/image/pepe_opr_d_01",

            null,
            null,

            "game/image/pepe_pls_a_01",
            "game/image/pepe_pls_a_02",
            "game/image/pepe_pls_a_03",
            
            "game/image/pepe_pls_b_01",
            "game/image/pepe_pls_b_02",
            "game/image/pepe_pls_b_03",
            "game/image/pepe_pls_b_04",
            "game/image/pepe_pls_b_05",
            "game/image/pepe_pls_b_06",
            
            
            null,

            "game/image/pepe_dip_a_01",       // 落ち込み1
            "game/image/pepe_dip_b_01",       // 落ち込み2
            "game/image/pepe_dip_b_02"
        };

        /// <summary>
        /// Each entry is passed to LoadTexture together with the path at the same index, so this
        /// list must keep the same length and order as AoyamaTextureList. The (0, 0) entries line
        /// up with the null paths and are never used.
        /// </summary>
        private Vector2i[] AoyamaTextureDivideList = new Vector2i[] {
            new Vector2i(3, 2),
            new Vector2i(2, 1),
            new Vector2i(3, 2),

            new Vector2i(0, 0),
            new Vector2i(0, 0),
            new Vector2i(3, 2),
            new Vector2i(3, 2),
            new Vector2i(3, 2),
            new Vector2i(3, 2),
            new Vector2i(0, 0),
            new Vector2i(0, 0),
            new Vector2i(3, 2),
            new Vector2i(3, 2),
            new Vector2i(2, 1),
            new Vector2i(3, 2),
            new Vector2i(3, 2),
            new Vector2i(3, 2),
            new Vector2i(3, 2),
            new Vector2i(2, 1),
            new Vector2i(1, 1),
            new Vector2i(0, 0),
            new Vector2i(3, 2),
            new Vector2i(3, 2),
            new Vector2i(4, 3)

        };


        /// <summary>
        /// Paths for Akasaka's textures by index: 0 for STAND, 3 to 6 for WAIT_MOTION to
        /// WAIT_MOTION4, and 7 for INHALE. Indexes 8 and 9 are the body and overlay of INHALE2, 10
        /// and 11 those of INHALE3, 13 is STRESS, and 14 and 15 serve DOWN and DOWN2. Texture 9 is
        /// also akasakaSprite2's first texture when the sprite is created.
        /// </summary>
        private string[] AkasakaTextureList = new string[] {
            "game/image/ape_std_a_01",
            null, null,

            "game/image/ape_wit_a_01",
            "game/image/ape_wit_b_01",
            "game/image/ape_wit_c_01",
            "game/image/ape_wit_d_01",

            "game/image/ape_ihs_a_01",
            "game/image/ape_ihs_b_01",
            "game/image/aka_ihs_b_01",
            "game/image/ape_ihs_c_01",
            "game/image/aka_ihs_c_01",

            null,

            "game/image/ape_hst_b_01", // ストレス

            "game/image/ape_dwn_a_01",
            "game/image/aka_dwn_a_01"
        };

        /// <summary>
        /// Follows the same pairing rule as AoyamaTextureDivideList: one entry per
        /// AkasakaTextureList path, with (0, 0) at the null positions.
        /// </summary>
        private Vector2i[] AkasakaTextureDivideList = new Vector2i[] {
            new Vector2i(4, 1),
            new Vector2i(0, 0),
            new Vector2i(0, 0),

            new Vector2i(3, 3),
            new Vector2i(4, 2),
            new Vector2i(3, 1),
            new Vector2i(4, 1),

            new Vector2i(3, 1),
            new Vector2i(3, 1),
            new Vector2i(3, 1),
            new Vector2i(5, 1),
            new Vector2i(3, 1),

            new Vector2i(0, 0),

            new Vector2i(4, 1),
            new Vector2i(3, 2),
            new Vector2i(3, 2)
        };

        // コンストラクタ
        public PritalorCharacter()
        {
            // The parent task registered here stays asleep until the two-argument InitCharacter
            // sets it to INIT. The two LOW tasks created below carry the character logic and are
            // found again later by the names "Aoyama" and "Akasaka", so these strings must match
            // the SearchTask calls in InitCharacter.
            this.SetProcess("GameCharacter", this.PritalorCharacterMain);
            this.SetStatus(TASK_SLEEP);

            this.CreateTask("Aoyama", this.CharacterAoyama, LOW);
            this.CreateTask("Akasaka", this.CharacterAkasaka, LOW);
        }

        // デストラクタ
        ~PritalorCharacter()
        {
        }



        // キャラクター初期化
        public void InitCharacter()
        {
            // Resets both characters for a new round without reloading anything. It dereferences
            // every spriteList entry, so the two-argument overload must have filled the pool
            // first; that overload calls this method at its end. Releasing the pool sprites and
            // nulling the ball slots drops every ball in flight. Setting both tasks to INIT makes
            // their INIT cases restore waitMotion, positions and hidden overlays. allDelete is
            // left as it is.
            for (int i = 0; i < SPRITE_LIST_NUM; i++)
            {
                this.spriteList[i].UnSetStatus(Sprite.STATUS_USE);
            }
            for (int i = 0; i < SPRITE_LIST_NUM; i++)
            {
                this.energyBallSprite[i] = null;
            }

            Task character = this.SearchTask("Aoyama");
            if (character != null)
            {
                character.SetStatus(Task.INIT);
            }

            character = this.SearchTask("Akasaka");
            if (character != null)
            {
                character.SetStatus(Task.INIT);
            }

            this.akasakaDown = 0;
        }

        // 初期化
        public void InitCharacter( PritalorPlayer pritalor, SpriteLayer layer)
        {
            // One-time setup that must come before every other member. It stores the player and
            // layer, loads every texture, and creates the four character sprites and the 64 pool
            // sprites. It then resets through InitCharacter() and sets the parent task to INIT,
            // replacing the TASK_SLEEP status the constructor gave it.
            this.pritalorPlayer = pritalor;
            this.spriteLayer = layer;

            // テクスチャ読み込み
            for (int i = 0; i < AoyamaTextureList.GetLength(0); i++)
            {
                // A null path leaves a null texture in place, so the indexes stay aligned with the
                // lists.
                if (AoyamaTextureList[i] != null)
                {
                    this.aoyamaTexture[i] = spriteLayer.LoadTexture(AoyamaTextureList[i], AoyamaTextureDivideList[i]);
                }
                else
                {
                    this.aoyamaTexture[i] = null;
                }

                // Called once per list entry, the skipped entries included.
                Graphics.UpdateNowLoading();
            }

            for (int i = 0; i < AkasakaTextureList.GetLength(0); i++)
            {
                if (AkasakaTextureList[i] != null)
                {
                    this.akasakaTexture[i] = spriteLayer.LoadTexture(AkasakaTextureList[i], AkasakaTextureDivideList[i]);
                }
                else
                {
                    this.akasakaTexture[i] = null;
                }

                Graphics.UpdateNowLoading();
            }

            // スプライト作成
            this.aoyamaSprite = this.spriteLayer.CreateSprite();
            // All four character sprites use center (0.5, 0.0) and start at their character's base
            // offsets.
            this.aoyamaSprite.SetTexture(this.aoyamaTexture[0]);
            this.aoyamaSprite.SetCenter(0.5f, 0.0f);
            this.aoyamaSprite.SetPosition(AOYAMA_OFFSET_X + 0.0f, AOYAMA_OFFSET_Y + 0.0f);
            this.aoyamaSprite.SetPriority(950);

            this.aoyamaSprite2 = this.spriteLayer.CreateSprite();
            // The overlay starts with texture 19, the one PLEASED2 shows, and stays hidden until a
            // status sets STATUS_DISP.
            this.aoyamaSprite2.SetTexture(this.aoyamaTexture[19]);
            this.aoyamaSprite2.SetCenter(0.5f, 0.0f);
            this.aoyamaSprite2.SetPosition(AOYAMA_OFFSET_X + 0.0f, AOYAMA_OFFSET_Y + 0.0f);
            this.aoyamaSprite2.SetOffset(0.0f, 0.0f);
            this.aoyamaSprite2.SetPriority(960);
            this.aoyamaSprite2.UnSetStatus(Sprite.STATUS_DISP);

            this.akasakaSprite = this.spriteLayer.CreateSprite();
            this.akasakaSprite.SetTexture(this.akasakaTexture[0]);
            this.akasakaSprite.SetCenter(0.5f, 0.0f);
            this.akasakaSprite.SetPosition(AKASAKA_OFFSET_X + 0.0f, AKASAKA_OFFSET_Y + 0.0f);
            this.akasakaSprite.SetPriority(950);

            this.akasakaSprite2 = this.spriteLayer.CreateSprite();
            // Akasaka's overlay sits at X − 0.06, Y + 0.6 from the base. INHALE2 and INHALE3 use
            // this same spot, while DOWN2 moves it to Y + 0.4.
            this.akasakaSprite2.SetTexture(this.akasakaTexture[9]);
            this.akasakaSprite2.SetCenter(0.5f, 0.0f);
            this.akasakaSprite2.SetPosition(AKASAKA_OFFSET_X - 0.06f, AKASAKA_OFFSET_Y + 0.6f);
            this.akasakaSprite2.SetPriority(960);
            this.akasakaSprite2.UnSetStatus(Sprite.STATUS_DISP);

            // エネルギー玉
            this.energyBrightTexture = this.spriteLayer.LoadTexture("game/image/eff_brt_01", new Vector2i(4, 1));
            // SetEnergyBall applies this texture to each ball.
            this.energyBallTexture = this.spriteLayer.LoadTexture("game/image/eff_pht_01", new Vector2i(3, 1));
            for (int i = 0; i < SPRITE_LIST_NUM; i++)
            {
                this.energyBallSprite[i] = null;
            }

            // エフェクト表示用配列
            this.spriteListIndex = 0;
            for (int i = 0; i < SPRITE_LIST_NUM; i++)
            {
                // Pool sprites are created only here and afterward are only toggled through
                // STATUS_USE. The (0.5, 0.5) center set here is replaced by AssigenSprite.
                this.spriteList[i] = this.spriteLayer.CreateSprite();
                this.spriteList[i].SetCenter(0.5f, 0.5f);
                this.spriteList[i].UnSetStatus(Sprite.STATUS_USE);
            }

            // Only this overload clears the ALL_DELETE latch.
            this.allDelete = 0;

            // This call must come after the pool loop, because it dereferences every spriteList
            // entry.
            this.InitCharacter();
            this.SetStatus(Task.INIT);
        }

        // メイン処理（タスク）
        private void PritalorCharacterMain(Task task)
        {
        }

        /// <summary>
        /// Runs on each pass of the Aoyama task. A chain of else-ifs first checks gameAction bits
        /// in a fixed priority: COMBO, TIME_UP, CLEAR, ALL_DELETE or AHST, LOSE, then START. Only
        /// the first bit found set is acted on in a pass. A switch on the task status then advances
        /// the current animation, using the task counter as the step and the task timer for waits.
        /// Events can replace the status at any time, including partway through another status.
        /// </summary>
        private void CharacterAoyama(Task task)
        {
            // 青山
            if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_COMBO) != 0)
            {
                // The combo thresholds are checked from the top down: 20 or more gives PLEASED2,
                // 10 to 19 gives PLEASED, 7 to 9 plays only a voice, and below 7 nothing happens.
                // Example: a count of 12 fails the first test and sets PLEASED.
                if (this.pritalorPlayer.GetComboCount() >= 20)
                {
                    task.SetStatus((int)CharacterAoyamaStatus.PLEASED2);
                }
                else if (this.pritalorPlayer.GetComboCount() >= 10)
                {
                    task.SetStatus((int)CharacterAoyamaStatus.PLEASED);
                }
                else if (this.pritalorPlayer.GetComboCount() >= 7)
                {
                    string[] voice = new string[] { "GM_voice02_A", "GM_voice09_A" };
                    // rand() % 2 picks index 0 or 1 of the two voices.
                    this.pritalorPlayer.PlayVoice(0, voice[this.rand() % 2]);
                }
            }
            else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_TIME_UP) != 0)
            {
                // TIME_UP only stops idle motions and plays a voice; the current status keeps
                // running.
                this.waitMotion = false;
                this.pritalorPlayer.PlayVoice(0, "GM_voice16_A");
            }
            else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_CLEAR) != 0)
            {
                this.waitMotion = false;
                task.SetStatus((int)CharacterAoyamaStatus.PLEASED);
            }
            else if ((this.pritalorPlayer.gameAction & (PritalorPlayer.GAME_ACTION_ALL_DELETE | PritalorPlayer.GAME_ACTION_AHST)) != 0)
            {
                // ALL_DELETE and AHST share PLEASED2, but only AHST also stops idle motions. The
                // PLEASED2 entry pass chooses the voice from whichever bit is set.
                task.SetStatus((int)CharacterAoyamaStatus.PLEASED2);
                if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AHST) != 0)
                {
                    this.waitMotion = false;
                }
            }
            else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_LOSE) != 0)
            {
                this.waitMotion = false;
            }
            else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_START) != 0)
            {
                this.waitMotion = false;
                // While Aoyama is already in DOWN or DOWN2, further START events leave the pose
                // running, though waitMotion is still cleared.
                if ((task.GetStatus() != (int)CharacterAoyamaStatus.DOWN) && (task.GetStatus() != (int)CharacterAoyamaStatus.DOWN2))
                {
                    // お邪魔で落ち込む
                    if ((this.rand() % 100) < 50)
                    {
                        // The two rolls split the outcomes roughly in half. In one half
                        // akasakaDown is 0, and Aoyama goes to DOWN2 one time in four and
                        // otherwise to DOWN. In the other half akasakaDown is 1 and Aoyama always
                        // goes to DOWN2. Overall that is about 37.5% DOWN and 62.5% DOWN2 for
                        // Aoyama, and an even split between DOWN and DOWN2 for Akasaka whenever
                        // its own START branch runs.
                        this.akasakaDown = 0;

                        if ((this.rand() % 100) < 25)
                        {
                            task.SetStatus((int)CharacterAoyamaStatus.DOWN2);
                        }
                        else
                        {
                            task.SetStatus((int)CharacterAoyamaStatus.DOWN);
                        }
                    }
                    else
                    {
                        this.akasakaDown = 1;
                        task.SetStatus((int)CharacterAoyamaStatus.DOWN2);
                    }
                }
            }

            switch ((CharacterAoyamaStatus)task.GetStatus())
            {
                case CharacterAoyamaStatus.INIT:
                    // Restores waitMotion for both characters, since the field is shared. It then
                    // resets the body pose and hides the overlay before STAND.
                    this.waitMotion = true;
                    this.aoyamaSprite.SetPosition(AOYAMA_OFFSET_X + 0.0f, AOYAMA_OFFSET_Y + 0.0f);
                    this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                    this.aoyamaSprite2.UnSetStatus(Sprite.STATUS_DISP);
                    task.SetStatus((int)CharacterAoyamaStatus.STAND);
                    break;

                case CharacterAoyamaStatus.STAND:
                    // 待機
                    if (task.GetCounter() == 0)
                    {
                        // Counter 0 runs on entering STAND, and again each time the third round
                        // ends without WAIT_MOTION. It restarts the round count and clears the
                        // timer, which counter 6 uses as a loop count.
                        this.aoyamaWaitCount = 0;
                        task.SetTimer(0.0f);
                        task.AddCounter(1);
                    }
                    else if (task.GetCounter() == 1)
                    {
                        // Counters 1 to 6 play one cycle: texture 0 from frame 0 to 6 in four
                        // segments, then texture 1 for two frames. Each step is 1 /
                        // Environ.GetFramePerSec(t) of a frame, and each segment uses a different
                        // t, so the segments advance at different rates.
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[0]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        task.AddCounter(1);
                    }
                    else if (task.GetCounter() == 2)
                    {
                        // With G = Environ.GetFramePerSec(0.3f), frame 1 is reached after about G
                        // passes.
                        float f = 1.0f / Environ.GetFramePerSec(0.3f);
                        this.aoyamaSprite.StepFrame(f);
                        if (this.aoyamaSprite.GetFrame() >= 1.0f)
                        {
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 3)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 30.0f);
                        this.aoyamaSprite.StepFrame(f);
                        if (this.aoyamaSprite.GetFrame() >= 4.0f)
                        {
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 4)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(2.0f / 15.0f);
                        this.aoyamaSprite.StepFrame(f);
                        if (this.aoyamaSprite.GetFrame() >= 5.0f)
                        {
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 5)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 30.0f);
                        this.aoyamaSprite.StepFrame(f);
                        if (this.aoyamaSprite.GetFrame() >= 6.0f)
                        {
                            this.aoyamaSprite.SetTexture(this.aoyamaTexture[1]);
                            this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 6)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 30.0f);
                        this.aoyamaSprite.StepFrame(f);
                        if (this.aoyamaSprite.GetFrame() >= 2.0f)
                        {
                            // Here the timer counts finished cycles, not time, rising by 1 per
                            // cycle. Cycles 1 to 3 give 1, 2 and 3 and jump back to counter 1. The
                            // fourth cycle gives 4, switches back to texture 0, and moves on with
                            // the timer cleared.
                            if (task.AddTimer(1.0f) < 4.0f)
                            {
                                task.SetCounter(1);
                            }
                            else
                            {
                                this.aoyamaSprite.SetTexture(this.aoyamaTexture[0]);
                                this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                                task.AddCounter(1);
                                task.SetTimer(0.0f);
                            }
                        }
                    }
                    else if (task.GetCounter() == 7)
                    {
                        // Counter 7 holds texture 0 until the timer, now fed by GetSecPerFrame,
                        // exceeds 1.0. The first two rounds restart at counter 1 with the timer
                        // cleared, so three rounds of four cycles, each with this pause, pass
                        // before the decision below.
                        if (task.AddTimer(Environ.GetSecPerFrame(1.0f)) > 1.0f)
                        {
                            this.aoyamaWaitCount++;
                            if (this.aoyamaWaitCount < 3)
                            {
                                task.SetTimer(0.0f);
                                task.SetCounter(1);
                            }
                            else
                            {
                                // WAIT_MOTION needs idle motions enabled, no combo running, and a
                                // game mode other than END. Otherwise counter 0 starts three more
                                // rounds.
                                if (this.waitMotion && !this.pritalorPlayer.IsCombo() && (this.pritalorPlayer.gameMode != PritalorPlayer.GAME_MODE_END))
                                {
                                    task.SetStatus((int)CharacterAoyamaStatus.WAIT_MOTION);
                                }
                                else
                                {
                                    task.SetCounter(0);
                                }
                            }
                        }
                    }

                    // This check runs after the counter steps on every STAND pass, so an
                    // AO_OPERATION bit can interrupt the idle cycle at any point.
                    // SetOperationAction picks the texture before the status changes.
                    if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AO_OPERATION) != 0)
                    {
                        this.SetOperationAction();
                        task.SetStatus((int)CharacterAoyamaStatus.OPERATION);
                    }

                    break;

                case CharacterAoyamaStatus.WAIT_MOTION:
                    // Counter 0 picks one of two voices and switches to texture 2; counter 1 then
                    // plays frames 0 to 3.
                    if (task.GetCounter() == 0)
                    {
                        string[] voice = new string[] { "GM_voice06_A", "GM_voice07_A" };
                        this.pritalorPlayer.PlayVoice(0, voice[this.rand() % 2]);
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[2]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        task.AddCounter(1);
                    }
                    else if (task.GetCounter() == 1)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(0.1f);
                        this.aoyamaSprite.StepFrame(f);
                        if (this.aoyamaSprite.GetFrame() >= 3.0f)
                        {
                            task.AddCounter(1);
                        }
                    }
                    else if ((task.GetCounter() == 2) || (task.GetCounter() == 3))
                    {
                        // Frames 3 to 5 loop, going back to 3 each time frame 5 is reached, until
                        // the timer reaches 3.0. Counter 3 shares this branch, and the timer only
                        // grows here, so the test already holds on counter 3's first pass; that
                        // counter lasts one pass and moves on with the frame set to 3.
                        float f = 1.0f / Environ.GetFramePerSec(2.0f / 15.0f);
                        this.aoyamaSprite.StepFrame(f);
                        if (this.aoyamaSprite.GetFrame() >= 5.0f)
                        {
                            this.aoyamaSprite.SetFrame(3.0f, PuzzleScene.AXIS_X);
                        }

                        if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 3.0f)
                        {
                            this.aoyamaSprite.SetFrame(3.0f, PuzzleScene.AXIS_X);
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 4)
                    {
                        // Counter 4 runs texture 2 backwards from frame 3 to 0 by stepping with
                        // −f, then restores texture 0 and clears the timer. Counter 5 returns to
                        // STAND on the next pass.
                        float f = 1.0f / Environ.GetFramePerSec(0.1f);
                        this.aoyamaSprite.StepFrame(-f);
                        if (this.aoyamaSprite.GetFrame() <= 0.0f)
                        {
                            this.aoyamaSprite.SetTexture(this.aoyamaTexture[0]);
                            this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                            task.SetTimer(0.0f);
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 5)
                    {
                        task.SetStatus((int)CharacterAoyamaStatus.STAND);
                    }

                    // This is the same operation interrupt as in STAND, so an operation also cuts
                    // the idle motion short.
                    if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AO_OPERATION) != 0)
                    {
                        this.SetOperationAction();
                        task.SetStatus((int)CharacterAoyamaStatus.OPERATION);
                    }
                    break;
                case CharacterAoyamaStatus.PLEASED:
                    // The CLEAR bit (the same bit that routes here from the top of this method) selects
                    // a different voice and clears aoyamaNext. In that case the last pose holds
                    // until another status replaces it.
                    if (task.GetCounter() == 0)
                    {
                        this.aoyamaNext = true;
                        if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_CLEAR) != 0)
                        {
                            this.aoyamaNext = false;
                            this.pritalorPlayer.PlayVoice(0, "GM_voice15_A");
                        }
                        else
                        {
                            this.pritalorPlayer.PlayVoice(0, "GM_voice03_A");
                        }

                        // Three textures play in turn: 11 up to frame 6, then 12 up to frame 6,
                        // then 13 up to frame 2, each switch restarting at frame 0. The frame step
                        // comes after these tests, in the block below, so each switch takes effect
                        // on the pass after the threshold is crossed.
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[11]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        task.AddCounter(1);
                    }
                    else if ((task.GetCounter() == 1) && (this.aoyamaSprite.GetFrame() >= 6.0f))
                    {
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[12]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        task.AddCounter(1);
                    }
                    else if ((task.GetCounter() == 2) && (this.aoyamaSprite.GetFrame() >= 6.0f))
                    {
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[13]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        task.AddCounter(1);
                    }
                    else if ((task.GetCounter() == 3) && (this.aoyamaSprite.GetFrame() >= 2.0f))
                    {
                        if (this.aoyamaNext)
                        {
                            // With aoyamaNext set, 0.24 of timer accumulated after texture 13
                            // reaches frame 2 returns Aoyama to STAND.
                            if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 0.24f)
                            {
                                task.SetStatus((int)CharacterAoyamaStatus.STAND);
                            }
                        }
                    }

                    {
                        // Runs on every pass of PLEASED, the counter-0 pass included.
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.aoyamaSprite.StepFrame(f);
                    }
                    break;

                case CharacterAoyamaStatus.PLEASED2:
                    if (task.GetCounter() == 0)
                    {
                        // Chooses the voice by the bit that caused the reaction: ALL_DELETE, then AHST.
                        // Any other cause, such as a combo of 20 or more, plays the default clip.
                        if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_ALL_DELETE) != 0)
                        {
                            this.pritalorPlayer.PlayVoice(0, "GM_voice05_A");
                        }
                        else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AHST) != 0)
                        {
                            this.pritalorPlayer.PlayVoice(0, "GM_voice14_A");
                        }
                        else
                        {
                            this.pritalorPlayer.PlayVoice(0, "GM_voice04_A");
                        }

                        // The body plays textures 14 to 18 in turn. The overlay, texture 19, is
                        // placed hidden at Y + 1.4 and turned by 1.2π.
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[14]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        this.aoyamaSprite2.SetTexture(this.aoyamaTexture[19]);
                        this.aoyamaSprite2.SetColor(1.0f, 1.0f, 1.0f, 1.0f);
                        this.aoyamaSprite2.SetPosition(AOYAMA_OFFSET_X, AOYAMA_OFFSET_Y + 1.4f);
                        this.aoyamaSprite2.SetOffset(0.0f, 0.0f);
                        this.aoyamaSprite2.SetRotate(Math.Pi * 1.2f);
                        this.aoyamaSprite2.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        // spriteSpeed.X serves here as the overlay's progress from 0 to 1, not as
                        // a velocity. Starting it at 0 starts the spin and the arc from the
                        // beginning.
                        this.aoyamaSprite2.spriteSpeed.X = 0.0f;

                        task.AddCounter(1);
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.aoyamaSprite.StepFrame(f);
                    }

                    // The overlay appears once texture 14 reaches frame 4 (counter 1 to 2) and is
                    // hidden again when texture 17 reaches frame 2 (counter 5 to 6). Texture 18
                    // reaching frame 2 ends the case back in STAND.
                    if ((task.GetCounter() == 1) && (this.aoyamaSprite.GetFrame() >= 4.0f))
                    {
                        this.aoyamaSprite2.SetStatus(Sprite.STATUS_DISP);
                        task.AddCounter(1);
                    }
                    else if ((task.GetCounter() == 2) && (this.aoyamaSprite.GetFrame() >= 6.0f))
                    {
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[15]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        task.AddCounter(1);
                    }
                    else if ((task.GetCounter() == 3) && (this.aoyamaSprite.GetFrame() >= 6.0f))
                    {
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[16]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        task.AddCounter(1);
                    }
                    else if ((task.GetCounter() == 4) && (this.aoyamaSprite.GetFrame() >= 6.0f))
                    {
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[17]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        task.AddCounter(1);
                    }
                    else if ((task.GetCounter() == 5) && (this.aoyamaSprite.GetFrame() >= 2.0f))
                    {
                        this.aoyamaSprite2.SetOffset(0.0f, 0.0f);
                        this.aoyamaSprite2.UnSetStatus(Sprite.STATUS_DISP);
                        task.AddCounter(1);
                    }
                    else if ((task.GetCounter() == 6) && (this.aoyamaSprite.GetFrame() >= 6.0f))
                    {
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[18]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        task.AddCounter(1);
                    }
                    else if ((task.GetCounter() == 7) && (this.aoyamaSprite.GetFrame() >= 2.0f))
                    {
                        task.SetStatus((int)CharacterAoyamaStatus.STAND);
                    }

                    // While the overlay is shown (counters 2 to 5), progress grows by 1 /
                    // GetFramePerSec(17/12) per pass and is clamped at 1. The rotation adds one
                    // full turn over the progress. The vertical offset follows a parabola: with d
                    // = 2·progress − 1, offset = (1 − d²) · 1.5, which is 0 at progress 0, peaks
                    // at 1.5 at progress 0.5 and returns to 0 at 1. Example: progress 0.25 gives d
                    // = −0.5 and an offset of 1.125.
                    if ((task.GetCounter() > 1) && (task.GetCounter() < 6))
                    {
                        float dir;

                        dir = this.aoyamaSprite2.spriteSpeed.X;
                        dir += 1.0f / Environ.GetFramePerSec(17.0f / 12.0f);
                        if (dir > 1.0f)
                        {
                            dir = 1.0f;
                        }

                        this.aoyamaSprite2.spriteSpeed.X = dir;
                        this.aoyamaSprite2.SetRotate(Math.Pi * 1.2f + Math.Pi * 2.0f * dir);
                        dir = (dir - 0.5f) * 2;
                        this.aoyamaSprite2.SetOffset(0.0f, (1.0f - dir * dir) * 1.5f);
                    }
                    break;

                case CharacterAoyamaStatus.DOWN:
                    if (task.GetCounter() == 0)
                    {
                        // DOWN shows body texture 21 with overlay texture 23 at X + 0.05, Y −
                        // 0.15. DOWN2 differs only in using body texture 22 and a delayed voice.
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[21]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        this.aoyamaSprite2.SetTexture(this.aoyamaTexture[23]);
                        this.aoyamaSprite2.SetColor(1.0f, 1.0f, 1.0f, 1.0f);
                        this.aoyamaSprite2.SetPosition(AOYAMA_OFFSET_X + 0.05f, AOYAMA_OFFSET_Y - 0.15f);
                        this.aoyamaSprite2.SetOffset(0.0f, 0.0f);
                        this.aoyamaSprite2.SetRotate(0.0f);
                        this.aoyamaSprite2.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        this.aoyamaSprite2.SetStatus(Sprite.STATUS_DISP);

                        this.pritalorPlayer.PlayVoice(0, "GM_voice08_A");
                        task.AddCounter(1);
                    }

                    {
                        // The body stops at frame 4 and the overlay at frame 10, clamped after
                        // each step. Nothing in this case leaves DOWN, so the pose holds until an
                        // event at the top of the method or an INIT changes the status.
                        float f = 1.0f / Environ.GetFramePerSec(2.0f / 15.0f);
                        this.aoyamaSprite.StepFrame(f);
                        if (this.aoyamaSprite.GetFrame() >= 4.0f)
                        {
                            this.aoyamaSprite.SetFrame(4.0f, PuzzleScene.AXIS_X);
                        }
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.aoyamaSprite2.StepFrame(f);
                        if (this.aoyamaSprite2.GetFrame() >= 10.0f)
                        {
                            this.aoyamaSprite2.SetFrame(10.0f, PuzzleScene.AXIS_X);
                        }
                    }
                    break;

                case CharacterAoyamaStatus.DOWN2:
                    if (task.GetCounter() == 0)
                    {
                        this.aoyamaSprite.SetTexture(this.aoyamaTexture[22]);
                        this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        this.aoyamaSprite2.SetTexture(this.aoyamaTexture[23]);
                        this.aoyamaSprite2.SetColor(1.0f, 1.0f, 1.0f, 1.0f);
                        this.aoyamaSprite2.SetPosition(AOYAMA_OFFSET_X + 0.05f, AOYAMA_OFFSET_Y - 0.15f);
                        this.aoyamaSprite2.SetOffset(0.0f, 0.0f);
                        this.aoyamaSprite2.SetRotate(0.0f);
                        this.aoyamaSprite2.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        this.aoyamaSprite2.SetStatus(Sprite.STATUS_DISP);
                        task.AddCounter(1);
                    }
                    else if (task.GetCounter() == 1)
                    {
                        // After 0.2 of timer from entry, the voice is chosen by akasakaDown, the
                        // value stored on START. Counter 2 has no branch, so the voice plays once.
                        if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 0.2f)
                        {
                            if (this.akasakaDown == 1)
                            {
                                this.pritalorPlayer.PlayVoice(0, "GM_voice40_A");
                            }
                            else
                            {
                                this.pritalorPlayer.PlayVoice(0, "GM_voice39_A");
                            }

                            task.AddCounter(1);
                        }
                    }

                    {
                        // Here the body clamps at frame 3, one frame earlier than in DOWN.
                        float f = 1.0f / Environ.GetFramePerSec(2.0f / 15.0f);
                        this.aoyamaSprite.StepFrame(f);
                        if (this.aoyamaSprite.GetFrame() >= 3.0f)
                        {
                            this.aoyamaSprite.SetFrame(3.0f, PuzzleScene.AXIS_X);
                        }
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.aoyamaSprite2.StepFrame(f);
                        if (this.aoyamaSprite2.GetFrame() >= 10.0f)
                        {
                            this.aoyamaSprite2.SetFrame(10.0f, PuzzleScene.AXIS_X);
                        }
                    }
                    break;

                case CharacterAoyamaStatus.OPERATION:
                    // Once the current operation pose is within 3 frames of its end,
                    // SetOperationAction runs again. If the AO_OPERATION bit is still set, a pose
                    // restarts from frame 0, so repeated operations chain without returning to
                    // STAND. Example: if GetMaxFrame() returned 6, restarts can happen from frame
                    // 3 on, while the exit below needs frame 5, which is reached only on passes
                    // where the bit is clear.
                    if (this.aoyamaSprite.GetFrame() >= (this.aoyamaSprite.GetMaxFrame() - 3.0f))
                    {
                        this.SetOperationAction();
                    }

                    {
                        float f;
                        if ((this.aoyamaSprite.TextureInfo == this.aoyamaTexture[9]) || (this.aoyamaSprite.TextureInfo == this.aoyamaTexture[10]))
                        {
                            f = 1.0f / Environ.GetFramePerSec(2.0f / 15.0f);
                        }
                        else
                        {
                            f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        }

                        this.aoyamaSprite.StepFrame(f);
                        // When the pose reaches one frame before its end, the last step is undone,
                        // leaving the pose just short of that frame. The task then returns to
                        // STAND, whose counter steps set texture 0 again.
                        if (this.aoyamaSprite.GetFrame() >= (this.aoyamaSprite.GetMaxFrame() - 1.0f))
                        {
                            this.aoyamaSprite.StepFrame(-f);
                            task.SetStatus((int)CharacterAoyamaStatus.STAND);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on each pass of the Akasaka task. Balls in flight take priority: unless Akasaka is
        /// already in an INHALE status, their presence picks an INHALE status and the ball target,
        /// even over START or a DOWN pose. Otherwise a START event sends Akasaka down. The status
        /// switch then advances the animation, and DispEnergyBall moves the balls at the end of
        /// every pass.
        /// </summary>
        private void CharacterAkasaka(Task task)
        {
            // 赤坂
            if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_ALL_DELETE) != 0)
            {
                // Latches the bit so that balls launched later still count it; the entry pass of
                // INHALE3 clears the latch.
                this.allDelete = 1;
            }

            // Taken before DispEnergyBall runs at the end of this pass, so a ball absorbed in this
            // pass is seen as gone only in the next one. The INHALE cases use this same value to
            // detect that the last ball has arrived.
            bool energyBallExist = this.IsEnergyBall();
            if (energyBallExist && (task.GetStatus() != (int)CharacterAkasakaStatus.INHALE) && (task.GetStatus() != (int)CharacterAkasakaStatus.INHALE2) && (task.GetStatus() != (int)CharacterAkasakaStatus.INHALE3))
            {
                // Strength picks both the status and how high the balls aim. INHALE3 is chosen for
                // the latch or a combo of 20 or more, aiming at Y + 0.35; INHALE2 for 10 to 19, at
                // Y + 0.375; INHALE otherwise, at Y + 0.475; all at X − 0.1. Example: a combo of
                // 15 with no latch gives INHALE2 and the target (1.10, −0.60).
                if ((this.allDelete != 0) || (this.pritalorPlayer.GetComboCount() >= 20))
                {
                    this.energyBallTarget = new Vector2(AKASAKA_OFFSET_X - 0.1f, AKASAKA_OFFSET_Y + 0.35f);
                    task.SetStatus((int)CharacterAkasakaStatus.INHALE3);
                }
                else if (this.pritalorPlayer.GetComboCount() >= 10)
                {
                    this.energyBallTarget = new Vector2(AKASAKA_OFFSET_X - 0.1f, AKASAKA_OFFSET_Y + 0.375f);
                    task.SetStatus((int)CharacterAkasakaStatus.INHALE2);
                }
                else
                {
                    this.energyBallTarget = new Vector2(AKASAKA_OFFSET_X - 0.1f, AKASAKA_OFFSET_Y + 0.475f);
                    task.SetStatus((int)CharacterAkasakaStatus.INHALE);
                }
            }
            else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_START) != 0)
            {
                this.waitMotion = false;
                if ((task.GetStatus() != (int)CharacterAkasakaStatus.DOWN) && (task.GetStatus() != (int)CharacterAkasakaStatus.DOWN2))
                {
                    // DOWN + akasakaDown gives DOWN when Aoyama stored 0 and DOWN2 when it stored
                    // 1.
                    task.SetStatus((int)CharacterAkasakaStatus.DOWN + this.akasakaDown);
                }
            }

            switch ((CharacterAkasakaStatus)task.GetStatus())
            {
                case CharacterAkasakaStatus.INIT:
                    this.waitMotion = true;
                    this.akasakaSprite.SetPosition(AKASAKA_OFFSET_X + 0.0f, AKASAKA_OFFSET_Y + 0.0f);
                    this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                    this.akasakaSprite2.UnSetStatus(Sprite.STATUS_DISP);
                    // STAND follows INIT in the enum.
                    task.SetNextStatus();
                    break;

                case CharacterAkasakaStatus.STAND:
                    // 待機
                    if (task.GetCounter() == 0)
                    {
                        // Counter 0 sets texture 0 once. STAND steps along AXIS_Y rather than
                        // AXIS_X, using the 1/3 setting until frame 1 and the 2/15 setting after
                        // that.
                        this.akasakaSprite.SetTexture(this.akasakaTexture[0]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        task.AddCounter(1);
                    }

                    if (this.akasakaSprite.GetFrame() < 1.0f)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 3.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_Y);
                    }
                    else
                    {
                        float f = 1.0f / Environ.GetFramePerSec(2.0f / 15.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_Y);
                    }

                    if (this.waitMotion)
                    {
                        // The timer runs only while idle motions are enabled. At 5.0, STRESS wins
                        // when the player is in danger; otherwise one of the four WAIT_MOTION
                        // statuses is chosen at random, unless the game mode is END. Example:
                        // rand() % 4 = 2 gives WAIT_MOTION3. If neither branch applies, the timer
                        // stays past 5.0 and the test repeats on every pass.
                        if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 5.0f)
                        {
                            if (this.pritalorPlayer.IsDanger())
                            {
                                task.SetStatus((int)CharacterAkasakaStatus.STRESS);
                            }
                            else if (this.pritalorPlayer.gameMode != PritalorPlayer.GAME_MODE_END)
                            {
                                task.SetStatus((int)CharacterAkasakaStatus.WAIT_MOTION + (this.rand() % 4));
                            }
                        }
                    }
                    break;

                case CharacterAkasakaStatus.WAIT_MOTION:
                    if (task.GetCounter() == 0)
                    {
                        // Counter 0 sets texture 3 and plays its voice once. Counter 1 plays frame
                        // 0 to 1 at the 1.0 setting, and counter 2 plays frames 1 to 4 at 1/12.
                        this.akasakaSprite.SetTexture(this.akasakaTexture[3]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        this.pritalorPlayer.PlayVoice(0, "GM_voice20_B");
                        task.AddCounter(1);
                    }
                    else if (task.GetCounter() == 1)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 1.0f)
                        {
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 2)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 4.0f)
                        {
                            // Here the timer counts loops, rising by 1 each time frame 4 is
                            // reached. Below 5.0 the frames rewind to 0 and counter 1 runs again,
                            // so starting from a timer of 0, five passes through frames 0 to 4
                            // play before counter 3.
                            if (task.AddTimer(1.0f) >= 5.0f)
                            {
                                task.AddCounter(1);
                            }
                            else
                            {
                                this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                                task.AddCounter(-1);
                            }
                        }
                    }
                    else if (task.GetCounter() == 3)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 5.0f)
                        {
                            // Counters 3 to 5 play frames 4 to 7 once, each segment clamped, with
                            // frame 5 to 6 at the 0.4 setting. The last step sets frame 6, not 7,
                            // before returning to STAND.
                            this.akasakaSprite.SetFrame(5.0f, PuzzleScene.AXIS_X);
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 4)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(0.4f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 6.0f)
                        {
                            this.akasakaSprite.SetFrame(6.0f, PuzzleScene.AXIS_X);
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 5)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 7.0f)
                        {
                            this.akasakaSprite.SetFrame(6.0f, PuzzleScene.AXIS_X);
                            task.SetStatus((int)CharacterAkasakaStatus.STAND);
                        }
                    }
                    break;

                case CharacterAkasakaStatus.WAIT_MOTION2:
                    if (task.GetCounter() == 0)
                    {
                        this.akasakaSprite.SetTexture(this.akasakaTexture[4]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        this.pritalorPlayer.PlayVoice(0, "GM_voice21_B");
                        task.AddCounter(1);
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        // Loops frames 0 to 6 of texture 4 while the timer counts completed loops.
                        // If the timer started at 0, the fourth loop returns to STAND.
                        if (this.akasakaSprite.GetFrame() >= 6.0f)
                        {
                            this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                            task.AddTimer(1);
                        }
                    }

                    if (task.GetTimer() >= 4.0f)
                    {
                        task.SetStatus((int)CharacterAkasakaStatus.STAND);
                    }
                    break;

                case CharacterAkasakaStatus.WAIT_MOTION3:
                    if (task.GetCounter() == 0)
                    {
                        this.akasakaSprite.SetTexture(this.akasakaTexture[5]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        this.pritalorPlayer.PlayVoice(0, "GM_voice44_B");
                        task.AddCounter(1);
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        // The first pass plays from frame 0, then frames 1 to 3 repeat until 4.0
                        // of timer has accumulated from GetSecPerFrame. WAIT_MOTION4 below works
                        // the same way with texture 6 and frames 1 to 4.
                        if (this.akasakaSprite.GetFrame() >= 3.0f)
                        {
                            this.akasakaSprite.SetFrame(1.0f, PuzzleScene.AXIS_X);
                        }
                    }

                    if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 4.0f)
                    {
                        task.SetStatus((int)CharacterAkasakaStatus.STAND);
                    }
                    break;

                case CharacterAkasakaStatus.WAIT_MOTION4:
                    if (task.GetCounter() == 0)
                    {
                        this.akasakaSprite.SetTexture(this.akasakaTexture[6]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        this.pritalorPlayer.PlayVoice(0, "GM_voice45_B");
                        task.AddCounter(1);
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 4.0f)
                        {
                            this.akasakaSprite.SetFrame(1.0f, PuzzleScene.AXIS_X);
                        }
                    }

                    if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 4.0f)
                    {
                        task.SetStatus((int)CharacterAkasakaStatus.STAND);
                    }
                    break;

                case CharacterAkasakaStatus.INHALE:
                    if (task.GetCounter() == 0)
                    {
                        this.akasakaSprite.SetTexture(this.akasakaTexture[7]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        task.AddCounter(1);
                    }

                    {
                        // The body loops frames 1 to 2 for as long as balls remain. Once none are
                        // left, counter 2 waits 0.1 of timer and returns to STAND.
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);

                        if (task.GetCounter() == 1)
                        {
                            if (this.akasakaSprite.GetFrame() >= 2.0f)
                            {
                                this.akasakaSprite.SetFrame(1.0f, PuzzleScene.AXIS_X);
                            }

                            if (energyBallExist == false)
                            {
                                task.AddCounter(1);
                            }
                        }
                        else if (task.GetCounter() == 2)
                        {
                            if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 0.1f)
                            {
                                task.SetStatus((int)CharacterAkasakaStatus.STAND);
                            }
                        }
                    }
                    break;

                case CharacterAkasakaStatus.INHALE2:
                    if (task.GetCounter() == 0)
                    {
                        // INHALE2 adds the overlay, texture 9, starting fully transparent at the
                        // overlay position and flagged for display. It fades in while balls fly
                        // and fades out afterward.
                        this.akasakaSprite.SetTexture(this.akasakaTexture[8]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        this.akasakaSprite2.SetTexture(this.akasakaTexture[9]);
                        this.akasakaSprite2.SetColor(1.0f, 1.0f, 1.0f, 0.0f);
                        this.akasakaSprite2.SetPosition(AKASAKA_OFFSET_X - 0.06f, AKASAKA_OFFSET_Y + 0.6f);
                        this.akasakaSprite2.SetStatus(Sprite.STATUS_DISP);

                        this.pritalorPlayer.PlayVoice(0, "GM_voice49_C");
                        task.AddCounter(1);
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        float r;
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);

                        if (task.GetCounter() == 1)
                        {
                            // Alpha rises by 1 / GetFramePerSec(1/4) per pass and is clamped at 1.
                            // When the last ball is gone, one of two voices plays at random, the
                            // timer restarts, and counter 2 keeps the body loop going for 1.25.
                            r = this.akasakaSprite2.GetColor().A;
                            r += 1.0f / Environ.GetFramePerSec(1.0f / 4.0f);
                            if (r > 1.0f)
                            {
                                r = 1.0f;
                            }
                            this.akasakaSprite2.SetColor(1.0f, 1.0f, 1.0f, r);

                            if (this.akasakaSprite.GetFrame() >= 2.0f)
                            {
                                this.akasakaSprite.SetFrame(1.0f, PuzzleScene.AXIS_X);
                            }

                            if (energyBallExist == false)
                            {
                                string[] voice = new string[] { "GM_voice25_C", "GM_voice27_C" };
                                this.pritalorPlayer.PlayVoice(0, voice[this.rand() % 2]);
                                task.SetTimer(0.0f);
                                task.AddCounter(1);
                            }
                        }
                        else if (task.GetCounter() == 2)
                        {
                            if (this.akasakaSprite.GetFrame() >= 2.0f)
                            {
                                this.akasakaSprite.SetFrame(1.0f, PuzzleScene.AXIS_X);
                            }

                            if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 1.25f)
                            {
                                task.AddCounter(1);
                            }
                        }
                        else if (task.GetCounter() == 3)
                        {
                            // The fade-out starts from whatever alpha was reached, so it also
                            // works when the balls ran out before the fade-in finished. At 0 the
                            // overlay is hidden and STAND resumes; the body is held at frame 1
                            // throughout.
                            r = this.akasakaSprite2.GetColor().A;
                            r -= 1.0f / Environ.GetFramePerSec(1.0f / 4.0f);
                            if (r < 0.0f)
                            {
                                r = 0.0f;
                            }
                            this.akasakaSprite2.SetColor(1.0f, 1.0f, 1.0f, r);

                            if (r <= 0.0f)
                            {
                                this.akasakaSprite2.UnSetStatus(Sprite.STATUS_DISP);
                                task.SetStatus((int)CharacterAkasakaStatus.STAND);
                            }

                            this.akasakaSprite.SetFrame(1.0f, PuzzleScene.AXIS_X);
                        }
                    }
                    break;

                case CharacterAkasakaStatus.INHALE3:
                    if (task.GetCounter() == 0)
                    {
                        this.akasakaSprite.SetTexture(this.akasakaTexture[10]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        // INHALE3 follows the INHALE2 pattern with body texture 10 looping frames
                        // 1 to 4, overlay texture 11, and three possible final voices.
                        this.akasakaSprite2.SetTexture(this.akasakaTexture[11]);
                        this.akasakaSprite2.SetColor(1.0f, 1.0f, 1.0f, 0.0f);
                        this.akasakaSprite2.SetPosition(AKASAKA_OFFSET_X - 0.06f, AKASAKA_OFFSET_Y + 0.6f);
                        this.akasakaSprite2.SetStatus(Sprite.STATUS_DISP);

                        string[] voice = new string[] { "GM_voice10_A", "GM_voice11_A" };
                        // A set latch adds one of two voices before GM_voice50_C, which plays in
                        // every case with the same first argument. Clearing the latch here means a
                        // latched ALL_DELETE adds that extra voice only once.
                        if (this.allDelete != 0)
                        {
                            this.pritalorPlayer.PlayVoice(0, voice[this.rand() % 2]);
                        }
                        this.allDelete = 0;

                        this.pritalorPlayer.PlayVoice(0, "GM_voice50_C");
                        task.AddCounter(1);
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        float r;
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);

                        if (task.GetCounter() == 1)
                        {
                            r = this.akasakaSprite2.GetColor().A;
                            r += 1.0f / Environ.GetFramePerSec(1.0f / 4.0f);
                            if (r > 1.0f)
                            {
                                r = 1.0f;
                            }
                            this.akasakaSprite2.SetColor(1.0f, 1.0f, 1.0f, r);

                            if (this.akasakaSprite.GetFrame() >= 4.0f)
                            {
                                this.akasakaSprite.SetFrame(1.0f, PuzzleScene.AXIS_X);
                            }

                            if (energyBallExist == false)
                            {
                                // rand() % 3 picks one of the three voices.
                                string[] voice = new string[] { "GM_voice26_C", "GM_voice28_C", "GM_voice48_C" };
                                this.pritalorPlayer.PlayVoice(0, voice[this.rand() % 3]);
                                task.SetTimer(0.0f);
                                task.AddCounter(1);
                            }
                        }
                        else if (task.GetCounter() == 2)
                        {
                            if (this.akasakaSprite.GetFrame() >= 4.0f)
                            {
                                this.akasakaSprite.SetFrame(1.0f, PuzzleScene.AXIS_X);
                            }

                            if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 1.25f)
                            {
                                task.AddCounter(1);
                            }
                        }
                        else if (task.GetCounter() == 3)
                        {
                            r = this.akasakaSprite2.GetColor().A;
                            r -= 1.0f / Environ.GetFramePerSec(1.0f / 4.0f);
                            if (r < 0.0f)
                            {
                                r = 0.0f;
                            }
                            this.akasakaSprite2.SetColor(1.0f, 1.0f, 1.0f, r);

                            if (r <= 0.0f)
                            {
                                this.akasakaSprite2.UnSetStatus(Sprite.STATUS_DISP);
                                task.SetStatus((int)CharacterAkasakaStatus.STAND);
                            }

                            this.akasakaSprite.SetFrame(1.0f, PuzzleScene.AXIS_X);
                        }
                    }
                    break;

                case CharacterAkasakaStatus.STRESS:
                    if (task.GetCounter() == 0)
                    {
                        this.pritalorPlayer.PlayVoice(0, "GM_voice24_B");
                        // STRESS plays its voice once, then loops texture 13 over frames 2 to 4
                        // after a first pass from frame 0, returning to STAND after 4.0 of timer.
                        this.akasakaSprite.SetTexture(this.akasakaTexture[13]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        task.AddCounter(1);
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 4.0f)
                        {
                            this.akasakaSprite.SetFrame(2.0f, PuzzleScene.AXIS_X);
                        }
                    }

                    if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 4.0f)
                    {
                        task.SetStatus((int)CharacterAkasakaStatus.STAND);
                    }
                    break;

                case CharacterAkasakaStatus.DOWN:
                    if (task.GetCounter() == 0)
                    {
                        // DOWN plays texture 14 up to frame 2 and holds there; only the event
                        // checks at the top of this method or an INIT leave it.
                        this.akasakaSprite.SetTexture(this.akasakaTexture[14]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
                        this.pritalorPlayer.PlayVoice(0, "GM_voice22_B");
                        task.AddCounter(1);
                    }

                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 2.0f)
                        {
                            this.akasakaSprite.SetFrame(2.0f, PuzzleScene.AXIS_X);
                        }
                    }
                    break;

                case CharacterAkasakaStatus.DOWN2:
                    if (task.GetCounter() == 0)
                    {
                        // DOWN2 uses the same body texture but adds overlay 15, transparent, at Y
                        // + 0.4. Counters 1 to 3 play the body up to frame 4, with frame 2 to 3 at
                        // the 1/5 setting. Counter 4 fades the overlay in, and counter 5 waits 1.5
                        // of timer, then plays a voice.
                        this.akasakaSprite.SetTexture(this.akasakaTexture[14]);
                        this.akasakaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);

                        this.akasakaSprite2.SetTexture(this.akasakaTexture[15]);
                        this.akasakaSprite2.SetColor(1.0f, 1.0f, 1.0f, 0.0f);
                        this.akasakaSprite2.SetPosition(AKASAKA_OFFSET_X - 0.06f, AKASAKA_OFFSET_Y + 0.4f);
                        this.akasakaSprite2.SetStatus(Sprite.STATUS_DISP);
                        task.AddCounter(1);
                    }

                    if (task.GetCounter() == 1)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 2.0f)
                        {
                            this.akasakaSprite.SetFrame(2.0f, PuzzleScene.AXIS_X);
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 2)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 5.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 3.0f)
                        {
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 3)
                    {
                        float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                        this.akasakaSprite.StepFrame(f, PuzzleScene.AXIS_X);
                        if (this.akasakaSprite.GetFrame() >= 4.0f)
                        {
                            task.AddCounter(1);
                        }
                    }
                    else if (task.GetCounter() == 4)
                    {
                        float r;
                        r = this.akasakaSprite2.GetColor().A;
                        r += 1.0f / Environ.GetFramePerSec(1.0f / 4.0f);
                        // Once the alpha would pass 1 it is clamped and the next counter starts;
                        // the color is set after the clamp.
                        if (r > 1.0f)
                        {
                            r = 1.0f;
                            task.AddCounter(1);
                        }
                        this.akasakaSprite2.SetColor(1.0f, 1.0f, 1.0f, r);
                    }
                    else if ((task.GetCounter() == 5) || (task.GetCounter() == 6))
                    {
                        if (task.GetCounter() == 5)
                        {
                            if (task.AddTimer(Environ.GetSecPerFrame(1f)) >= 1.5f)
                            {
                                this.pritalorPlayer.PlayVoice(0, "GM_voice23_C");
                                task.AddCounter(1);
                            }
                        }

                        {
                            // On counters 5 and 6 the overlay plays from frame 0 and then loops
                            // frames 3 to 6. Counter 6 does nothing else, so this loop runs until
                            // the status changes.
                            float f = 1.0f / Environ.GetFramePerSec(1.0f / 12.0f);
                            this.akasakaSprite2.StepFrame(f, PuzzleScene.AXIS_X);
                            if (this.akasakaSprite2.GetFrame() >= 6.0f)
                            {
                                this.akasakaSprite2.SetFrame(3.0f, PuzzleScene.AXIS_X);
                            }
                        }
                    }
                    break;
            }

            // Ball movement is driven from here, so balls move and arrive only while the Akasaka
            // task runs.
            this.DispEnergyBall();
        }

        // アオペがエネルギー玉を発射（x,y）
        public void SetEnergyBall(Vector2 pos)
        {
            // Launches one ball at pos by taking the first free slot in energyBallSprite and a
            // sprite from the pool. If every slot is taken, or the pool has no free sprite, the
            // ball is dropped. The break ends the loop at the first free slot in either case, so
            // one call never uses two slots.
            for (int i = 0; i < SPRITE_LIST_NUM; i++)
            {
                if (this.energyBallSprite[i] == null)
                {
                    Sprite sprite = this.AssigenSprite();
                    if (sprite != null)
                    {
                        sprite.SetTexture(this.energyBallTexture);
                        sprite.SetCenter(0.5f, 0.5f);
                        sprite.SetPosition(pos);
                        // Switches to additive blending (source alpha, one), replacing the normal
                        // blend AssigenSprite set. Priority 970 is a higher value than the
                        // characters' 950 and 960.
                        sprite.SetBlendFunc(Sprite.GL_SRC_ALPHA, Sprite.GL_ONE);
                        sprite.SetPriority(970);
                        // Random launch angle: rand() % 314 gives 0 to 313; doubling and
                        // subtracting 314 gives −314 to 312; dividing by 100 gives −3.14 to 3.12
                        // radians. Example: 200 gives 86, so 0.86 rad and a unit velocity of about
                        // (0.65, 0.76). spriteSpeed.Z keeps the 0 from AssigenSprite, so the ball
                        // starts with no homing.
                        double rad = (this.rand() % 314 * 2 - 314) / 100.0;
                        sprite.spriteSpeed = new Vector3((float)System.Math.Cos(rad), (float)System.Math.Sin(rad), 0.0f);
                        this.energyBallSprite[i] = sprite;
                    }
                    break;
                }
            }
        }


        // エネルギー玉表示（移動）
        private void DispEnergyBall()
        {
            // Moves every ball by one pass. The outward velocity in spriteSpeed X and Y fades
            // while the homing speed in Z grows, so balls burst outward from their launch point
            // and then curve onto energyBallTarget. A ball that comes within 0.03 of the target
            // plays a sound, returns its sprite to the pool and frees its slot.
            for (int i = 0; i < SPRITE_LIST_NUM; i++)
            {
                Sprite sprite = this.energyBallSprite[i];
                if (sprite == null)
                {
                    continue;
                }

                // 移動
                Vector2 toTarget = this.energyBallTarget - sprite.GetPosition();
                // The direction is recomputed every pass from the ball's current position, so the
                // homing part always points at energyBallTarget. The position change is (velocity
                // + unit direction · Z) / GetFramePerSec(1.0).
                double rad = System.Math.Atan2(toTarget.Y, toTarget.X);
                Vector2 pos = sprite.GetPosition();
                pos.X += (sprite.spriteSpeed.X + (float)System.Math.Cos(rad) * sprite.spriteSpeed.Z) / Environ.GetFramePerSec(1.0f);
                pos.Y += (sprite.spriteSpeed.Y + (float)System.Math.Sin(rad) * sprite.spriteSpeed.Z) / Environ.GetFramePerSec(1.0f);
                sprite.SetPosition(pos);

                // 減速
                sprite.spriteSpeed.X -= sprite.spriteSpeed.X / Environ.GetFramePerSec(1.5f);
                // Each outward component loses 1 / GetFramePerSec(1.5) of its value per pass.
                sprite.spriteSpeed.Y -= sprite.spriteSpeed.Y / Environ.GetFramePerSec(1.5f);
                // With G = GetFramePerSec(2.0f), Z rises by 7 / G per pass and is capped at 7, so
                // full homing speed is reached after G passes.
                sprite.spriteSpeed.Z += 7.0f / Environ.GetFramePerSec(2.0f);
                sprite.spriteSpeed.Z = System.Math.Min(7.0f, sprite.spriteSpeed.Z);

                // アニメ
                sprite.StepFrame(1.0f / Environ.GetFramePerSec(1.0f / 15.0f), PuzzleScene.AXIS_Y);

                // 座標チェック
                const float range = 0.03f;
                float dx;
                float dy;
                dx = this.energyBallTarget.X - pos.X;
                dy = this.energyBallTarget.Y - pos.Y;
                // Comparing squared distances avoids a square root; 0.03 squared is 0.0009. The
                // check uses the position just computed, so a ball can arrive in the same pass it
                // moves.
                if (((dx * dx) + (dy * dy)) <= (range * range))
                {
                    Sound.PlaySound(0, "SE_sweep_st");
                    // Clearing STATUS_USE hands the sprite back to AssigenSprite. Nulling the slot
                    // makes IsEnergyBall, and with it Akasaka's INHALE cases, treat the ball as
                    // gone.
                    sprite.UnSetStatus(Sprite.STATUS_USE);
                    this.energyBallSprite[i] = null;
                }
            }
        }

        // ブラウンエネルギー有無チェック
        private bool IsEnergyBall()
        {
            // Returns true as soon as any slot holds a ball. It returns false when all 64 slots
            // are null, which ends Akasaka's inhale loops.
            for (int i = 0; i < SPRITE_LIST_NUM; i++)
            {
                if (this.energyBallSprite[i] != null)
                {
                    return true;
                }
            }
            return false;
        }

        // アオペ操作アクションセット
        private void SetOperationAction()
        {
            // Does nothing unless AO_OPERATION is set. The direction bits are tested in a fixed
            // order, so when several are set the first match wins: ROLL gives texture 5, ROTATE 7,
            // UP 6, RIGHT or LEFT 8, and DOWN 7. The frame is reset to 0 even when no direction
            // bit matched, which restarts the current texture.
            if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AO_OPERATION) != 0)
            {
                if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AO_ROLL) != 0)
                {
                    this.aoyamaSprite.SetTexture(this.aoyamaTexture[5]);
                }
                else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AO_ROTATE) != 0)
                {
                    this.aoyamaSprite.SetTexture(this.aoyamaTexture[7]);
                }
                else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AO_UP) != 0)
                {
                    this.aoyamaSprite.SetTexture(this.aoyamaTexture[6]);
                }
                else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AO_RIGHT) != 0)
                {
                    this.aoyamaSprite.SetTexture(this.aoyamaTexture[8]);
                }
                else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AO_LEFT) != 0)
                {
                    this.aoyamaSprite.SetTexture(this.aoyamaTexture[8]);
                }
                else if ((this.pritalorPlayer.gameAction & PritalorPlayer.GAME_ACTION_AO_DOWN) != 0)
                {
                    this.aoyamaSprite.SetTexture(this.aoyamaTexture[7]);
                }
                this.aoyamaSprite.SetFrame(0.0f, PuzzleScene.AXIS_X);
            }
        }
    }
}
