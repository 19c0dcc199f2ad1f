/*
 * Holds a program-wide static store of named values, along with frame-rate helpers, save and
 * replay file I/O, and fixed locale and button settings. Init must run first: it records the
 * starting timer value and creates the "common" and "save" groups, which every later SetInfo,
 * SaveInfo and LoadInfo call relies on. Values live as boxed objects in up to 16 named groups of
 * name/value lists, written through SetInfo or InitInfo and read back through GetInfo or
 * GetInfoList. SaveInfo and LoadInfo write and read only the "save" group as XML. SaveReplay and
 * LoadReplay move the "ReplayInfo" entry of the common group to and from a checksummed binary
 * file.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.UI;

namespace Pritalor
{
	/// <summary>
	/// All state is static, so every caller shares one table and one set of timers for the whole
	/// program.
	/// </summary>
	public static class Environ
	{
		// 多言語化
		public const int LANG_JAPANESE		= 0;	// 日本語
		public const int LANG_ENGLISH		= 1;	// 英語
		public const int LANG_FRENCH		= 2;	// フランス語
		public const int LANG_SPANISH		= 3;	// スペイン語
		public const int LANG_GERMAN		= 4;	// ドイツ語
		public const int LANG_ITALIAN		= 5;	// イタリア語
		public const int LANG_DUTCH			= 6;	// オランダ語
		public const int LANG_PORTUGUESE	= 7;	// ポルトガル語
		public const int LANG_RUSSIAN		= 8;	// ロシア語
		public const int LANG_KOREAN		= 9;	// 韓国語
		public const int LANG_CHINESE_T		= 10;	// 繁体字中国語
		public const int LANG_CHINESE_S		= 11;	// 簡体字中国語
		/// <summary>
		/// One past the last language ID (11), so it equals the number of language IDs.
		/// </summary>
		public const int LANG_NUM			= 12;	// 最大値
		
		// 決定ボタン
		public const int ENTER_BUTTON_CIRCLE	= 0;	// ○で決定
		/// <summary>
		/// GetEnterButton returns one of these two values.
		/// </summary>
		public const int ENTER_BUTTON_CROSS		= 1;	// ×で決定
		
		// 日付、時刻
		public const int DATE_YYYYMMDD	= 0;	// 年月日
		/// <summary>
		/// Date and time constants are separate ranges that both start at 0, so a 0 means something
		/// different depending on which getter returned it.
		/// </summary>
		public const int DATE_MMDDYYYY	= 1;	// 月日年
		public const int DATE_DDMMYYYY	= 2;	// 日月年
		public const int TIME_CLOCK24	= 0;	// 24時間制
		public const int TIME_CLOCK12	= 1;	// 12時間制
		
		// ペアレンタルコントロール
		public const int GAME_PARENTAL_OFF		= 0;
		/// <summary>
		/// Level 0 means parental control is off; levels 1 to 11 follow it.
		/// </summary>
		public const int GAME_PARENTAL_LEVEL01	= 1;
		public const int GAME_PARENTAL_LEVEL02	= 2;
		public const int GAME_PARENTAL_LEVEL03	= 3;
		public const int GAME_PARENTAL_LEVEL04	= 4;
		public const int GAME_PARENTAL_LEVEL05	= 5;
		public const int GAME_PARENTAL_LEVEL06	= 6;
		public const int GAME_PARENTAL_LEVEL07	= 7;
		public const int GAME_PARENTAL_LEVEL08	= 8;
		public const int GAME_PARENTAL_LEVEL09	= 9;
		public const int GAME_PARENTAL_LEVEL10	= 10;
		public const int GAME_PARENTAL_LEVEL11	= 11;
		
		// フレームレート関係
		private static float		frameRateLimit;
		/// <summary>
		/// Milliseconds per frame at the limit rate, derived in Init from frameRateLimit.
		/// </summary>
		private static float		frameTimeLimit;
		/// <summary>
		/// Selects measured frameRate and frameTime over the fixed limits; within this class only
		/// Init assigns it, and it sets it to false.
		/// </summary>
		private static bool			variableFrame;
		private static float		frameRate;
		private static float		frameTime;
		
		// 同期タイマー関係
		private static double		syncTimer;
		/// <summary>
		/// Difference between the last two Sync readings of DirectorTime, in DirectorTime's units.
		/// </summary>
		private static double		deltaTime;
		
		// 情報管理テーブル
		public class Info
		{	// 個別情報
			/// <summary>
			/// Lookup key inside one group; SearchInfo returns the first entry with an equal name.
			/// </summary>
			public string name;
			/// <summary>
			/// Boxed value; GetInfo must ask for the exact stored type, or the cast throws.
			/// </summary>
			public object info;
		}
		/// <summary>
		/// A named slot in the infoGroup array; infoList starts empty and is replaced wholesale by
		/// LoadInfo.
		/// </summary>
		public class InfoGroup
		{	// テーブル情報
			public string infoName;
			public List<Info> infoList = new List<Info>();
		}
		// （注意）
		//         情報を管理する際は名称を衝突しないように指定する。共通で利用する名称はdefaultInfoGroupのグループ名に入れて扱うと良い。
		//         SearchInfoGroup(グループ名)				--- 同じグループ名かつ有効であるとした場合、そのテーブル情報を返します。なければnullを返します。
		//         SearchInfoGroupIndex(グループ名)			--- 同じグループ名かつ有効であるとした場合、そのテーブル情報格納先の番号を返します。ない場合は-1を返します。
		//         SearchInfo(グループ名, 名称, 作成有無)	--- 指定グループ内に指定した名称が見つかった場合、その情報を返します。ない場合は、create==trueなら作成を試みます。
		//         CreateInfoGroup(グループ名)				--- 指定名称のグループを作る。すでに作られてる場合は何もしない。
		//         DeleteInfoGroup(グループ名)				--- 指定グループを削除する。
		//         DeleteInfo(グループ名, 名称)				--- 指定グループ内の指定名称の情報を削除する。
		//         CheckInfo(グループ名, 名称)				--- 指定グループ内に指定名称の情報があるかどうか調べる。
		// 初期化テーブル
		// （注意）ゲーム稼動前に呼び出すこと
		public static void Init()
		{	// フレームレート管理情報初期化
			// 1000 / 59.94 gives about 16.683 ms per frame for frameTimeLimit.
			frameRateLimit = 59.94f;
			frameTimeLimit = 1000.0f / frameRateLimit;
			variableFrame = false;
			frameRate = frameRateLimit;
			frameTime = frameTimeLimit;
			deltaTime = 0.0;
			// Takes a baseline reading so that the first Sync measures the time since Init.
			syncTimer = Sce.PlayStation.HighLevel.GameEngine2D.Director.Instance.DirectorTime;
			
			// 情報テーブル用メモリ確保
			CreateInfoGroup(defaultInfoGroup);
			CreateInfoGroup(saveInfoGroup);
		}
		// 更新タイマー
		// （注意）毎フレーム決められたタイミングで呼び出すこと
		public static void Sync()
		{	// フレームレートとタイマー時刻を求める
			double time = Sce.PlayStation.HighLevel.GameEngine2D.Director.Instance.DirectorTime;
			// Must run once per frame; calling it twice in a frame makes the second delta near
			// zero.
			deltaTime = time - syncTimer;
			syncTimer = time;
		}
		// 更新タイマーの現在時刻取得
		public static double GetSystemTime ()
		{	// 計算した値を返す
			return syncTimer;
		}
		// 言語ID取得
		public static int GetLang ()
		{
			// Returns Japanese regardless of the system language.
			return LANG_JAPANESE;
		}
		// Enterボタンの場所取得
		public static int GetEnterButton ()
		{
			// PSVITAにおいて
			if (SystemParameters.GamePadButtonMeaning == GamePadButtonMeaning.CircleIsEnter) {
				// ○が決定ボタン
				return ENTER_BUTTON_CIRCLE;
			} else return ENTER_BUTTON_CROSS;
		}
		// 日付フォーマット
		public static int GetDateFormat ()
		{
			// Fixed value, not read from the system.
			return DATE_YYYYMMDD;
		}
		// 時刻フォーマット
		public static int GetTimeFormat ()
		{
			return TIME_CLOCK24;
		}
		// ペアレンタルコントロール
		public static int GetTimeParentalLevel ()
		{
			// Fixed at off.
			return GAME_PARENTAL_OFF;
		}
		// ゲームのリフレッシュレートによって変化する物事を調整

		// 1秒当たりに処理するフレーム数
		public static float GetFramePerSec (float time=1.0f)
		{	// フレーム数を求める
			float	frame;
			// Example with the fixed path: time 0.5 gives 59.94 × 0.5 = 29.97 frames.
			if (variableFrame) {	// フレームレート調整する場合
				frame = frameRate * time;
			} else {	// フレームレート調整しない場合
				frame = frameRateLimit * time;
			}
			return frame;
		}
		// 1フレーム辺りに処理する秒数（単位はsec！！）
		public static float GetSecPerFrame (float frame=1.0f)
		{	// 時間を求める
			float	time;
			if (variableFrame) {	// フレームレート調整する場合
				time = frameTime * frame / 1000;
			} else {	// フレームレート調整しない場合
				// Example: frame 1 gives 16.683 × 1 / 1000 ≈ 0.01668 seconds.
				time = frameTimeLimit * frame / 1000;
			}
			return time;
		}
		// フレームレート取得
		public static float GetFrameRate ()
		{
			return frameRate;
		}
		// 速度的なものを変化させたい場合
		public static float GetSpeed (float speed=1.0f)
		{
			// Turns a per-second amount into a per-frame amount: speed 60 gives 60 / 59.94 ≈ 1.001
			// per frame.
			return speed / GetFramePerSec();
		}
		
		/// <summary>
		/// Group used by every overload that takes no group name.
		/// </summary>
		private static string defaultInfoGroup = "common";
		/// <summary>
		/// The only group that SaveInfo writes and LoadInfo replaces.
		/// </summary>
		private static string saveInfoGroup = "save";
		
		// 最大グループ数
		private const int MAX_INFO_GROUP = 16;
			
		// 情報管理テーブル
		static private InfoGroup[]	infoGroup = new InfoGroup[MAX_INFO_GROUP];
		
		// グループ情報検索（有効性チェックも行う）
		static private InfoGroup SearchInfoGroup (string name)
		{
			// Linear scan over all 16 slots that skips empty ones; the first group with an equal
			// name wins, and the scan returns null if none matches.
			foreach (InfoGroup inf in infoGroup) {
				if (inf != null) {
					if (inf.infoName == name) {
						return inf;
					}
				}
			}
			return null;
		}
		
		// グループ情報検索（有効性チェックも行う）
		static private int SearchInfoGroupIndex (string name)
		{
			// Same match rule as SearchInfoGroup, but returns the slot index so that the slot can
			// be cleared.
			for (int i = 0; i < MAX_INFO_GROUP; ++i) {
				if (infoGroup[i] != null) {
					if (infoGroup[i].infoName == name) {
						return i;
					}
				}
			}
			return -1;
		}
		
		// 情報検索（名前とグループで探す、見つからない場合は同じグループ内に作成する）
		static private Info SearchInfo (string grp, string name, bool create=false)
		{
			Info	ret = null;
			// A missing group yields null even when create is true, so callers that dereference
			// the result need the group to exist.
			InfoGroup	inf = SearchInfoGroup(grp);
			if (inf != null) {
				foreach (Info info in inf.infoList) {
					if (info.name == name) {
						ret = info;
						break;
					}
				}
				if (ret == null) {
					if (create) {	// 見つからなかった場合
						ret = new Info();
						ret.name = name;
						ret.info = null;
						// A new entry starts with a null value and is appended, so names stay
						// unique within a group as long as they are added only through this path.
						inf.infoList.Add(ret);
					}
				}
			}
			return ret;
		}
		// グループ作成（作成、有効性チェック双方兼ねてます）
		static private void CreateInfoGroup (string name)
		{
			// Does nothing if the name already exists; if all 16 slots are full, the group is
			// silently not created.
			InfoGroup inf = SearchInfoGroup(name);	// グループ情報検索
			if (inf == null) {	// 見つからなかった場合
				for (int i = 0; i < MAX_INFO_GROUP; ++i) {	// 空きを探して
					if (infoGroup[i] == null) {
						infoGroup[i] = new InfoGroup();	// 初期化して
						infoGroup[i].infoName = name;
						break;	// 見つけたら終了
					}
				}
			}
		}
		// グループ削除
		static private void DeleteInfoGroup ()
		{	// 初期化処理と一緒（念のため）
			// Clears every slot, including "common" and "save", so SetInfo fails until the groups
			// are created again.
			for (int i = 0; i < MAX_INFO_GROUP; ++i) {
				infoGroup[i] = null;
			}
		}
		// グループ削除
		static private void DeleteInfoGroup (string name)
		{	// グループの情報を探して
			int	index = SearchInfoGroupIndex(name);
			if (index >= 0) {	// 見つかったら
				// The freed slot can be reused by the next CreateInfoGroup.
				infoGroup[index] = null;	// 削除する
			}
		}
		// 情報削除
		static private void DeleteInfo (string grp, string name)
		{	// 情報を探して
			Info	info = SearchInfo(grp, name);
			if (info != null) {	// 見つかったら
				// Looks up the group a second time to reach its list; the group is known to exist
				// here because SearchInfo found the entry.
				InfoGroup	inf = SearchInfoGroup(grp);
				inf.infoList.Remove(info);	// リストから削除する
			}
		}
		static private void DeleteInfo (string name)
		{
			DeleteInfo(defaultInfoGroup, name);
		}
		// 情報存在確認
		static private bool CheckInfo (string grp, string name)
		{	// 情報を探して
			Info	info = SearchInfo(grp, name);
			if (info != null) {	// 見つかったら
				return true;	// 有効を返す
			}
			return false;
		}
		static private bool CheckInfo (string name)
		{
			return CheckInfo(defaultInfoGroup, name);
		}
		// 一度だけ値を設定する関数
		static private void InitInfo (string grp, string name, float info)
		{	// 情報がなければ設定
			// Sets the value only when the name is absent. An entry that exists but holds null or
			// a value of another type is left unchanged.
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, float info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, double info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, double info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, byte info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, byte info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, int info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, int info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, long info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, long info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, bool info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, bool info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, float[] info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, float[] info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, double[] info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, double[] info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, byte[] info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, byte[] info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, int[] info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, int[] info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, long[] info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, long[] info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		static private void InitInfo (string grp, string name, bool[] info)
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		static private void InitInfo (string name, bool[] info)
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		/// <summary>
		/// Public generic form of the one-time default; the new() constraint is required only by
		/// the generic SetInfo and GetInfo it pairs with.
		/// </summary>
		public static void InitInfo<T>(string grp, string name, T info) where T: new()
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		public static void InitInfo<T>(string name, T info) where T: new()
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		/// <summary>
		/// Array version; the array reference is stored as given, just as in SetInfo.
		/// </summary>
		public static void InitInfo<T>(string grp, string name, T[] info) where T: new()
		{	// 情報がなければ設定
			if (!CheckInfo(grp, name)) {
				SetInfo(grp, name, info);
			}
		}
		public static void InitInfo<T>(string name, T[] info) where T: new()
		{
			InitInfo(defaultInfoGroup, name, info);
		}
		// 情報保存 --- 型違い別
		static private void SetInfo (string grp, string name, float info)
		{
			// Looks up the entry or creates it, then overwrites the value; a missing group makes i
			// null and the assignment throws NullReferenceException.
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, float info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, double info)
		{
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, double info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, byte info)
		{
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, byte info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, int info)
		{
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, int info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, long info)
		{
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, long info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, bool info)
		{
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, bool info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, float[] info)
		{	// 渡された情報をそのまま保存
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, float[] info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, double[] info)
		{	// 渡された情報をそのまま保存
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, double[] info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, byte[] info)
		{	// 渡された情報をそのまま保存
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, byte[] info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, int[] info)
		{	// 渡された情報をそのまま保存
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, int[] info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, long[] info)
		{	// 渡された情報をそのまま保存
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, long[] info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		static private void SetInfo (string grp, string name, bool[] info)
		{	// 渡された情報をそのまま保存
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		static private void SetInfo (string name, bool[] info)
		{
			SetInfo(defaultInfoGroup, name, info);
		}
		public static void SetInfo<T>(string grp, string name, T info) where T: new()
		{	// 渡された情報をそのまま保存
			Info	i = SearchInfo(grp, name, true);
			// Stores the reference for class types, so later changes to the object are seen by
			// GetInfo; value types are boxed as copies.
			i.info = info;
		}
		public static void SetInfo<T>(string name, T info) where T: new()
		{	// 渡された情報をそのまま保存
			Info	i = SearchInfo(defaultInfoGroup, name, true);
			i.info = info;
		}
		public static void SetInfo<T>(string grp, string name, T[] info) where T: new()
		{	// 渡された情報をそのまま保存
			// The stored array is the caller's array.
			Info	i = SearchInfo(grp, name, true);
			i.info = info;
		}
		public static void SetInfo<T>(string name, T[] info) where T: new()
		{	// 渡された情報をそのまま保存
			Info	i = SearchInfo(defaultInfoGroup, name, true);
			i.info = info;
		}
		// 情報読み出し
		public static T GetInfo<T>(string grp, string name) where T: new()
		{
			// Missing names yield a fresh new T() and are not stored. A stored value of another
			// type throws InvalidCastException, for example a float read as double. For a value
			// type, a null stored value throws.
			Info	i = SearchInfo(grp, name);
			if (i == null) {	// 見つからなかったら初期化できない型の場合はとりあえず空を作って返す
				return new T();
			} else return (T) (i.info);
		}
		public static T GetInfo<T>(string name) where T: new()
		{
			Info	i = SearchInfo(defaultInfoGroup, name);
			if (i == null) {	// 見つからなかったら初期化できない型の場合はとりあえず空を作って返す
				return new T();
			} else return (T) (i.info);
		}
		public static T[] GetInfoList<T>(string grp, string name) where T: new()
		{
			// Missing names give an empty array, so callers can loop over the result without a
			// null check.
			Info	i = SearchInfo(grp, name);
			if (i == null) {	// 見つからなかったら初期化できない型の場合はとりあえず空を作って返す
				return new T[0];
			} else return (T[]) (i.info);
		}
		public static T[] GetInfoList<T>(string name) where T: new()
		{
			Info	i = SearchInfo(defaultInfoGroup, name);
			if (i == null) {	// 見つからなかったら初期化できない型の場合はとりあえず空を作って返す
				return new T[0];
			} else return (T[]) (i.info);
		}
		// 情報保存
		static private string SAVE_FILE = "/Documents/SaveData.dat";
		public static int SaveInfo()
		{	// xmlシリアライズ準備
			// Only the "save" group is serialized; values in "common" are not written to the file.
			XmlSerializer serializer = new XmlSerializer(typeof(List<Info>));
			MemoryStream ms = new MemoryStream();
			// xmlシリアライズ
			InfoGroup	inf = SearchInfoGroup(saveInfoGroup);
			// Needs Init to have created the save group; otherwise inf is null and this line
			// throws.
			serializer.Serialize(ms, inf.infoList);
			// ドキュメントフォルダにファイル書き出し
			int	ret = 1;
			// FileMode.Create truncates an existing save file before the write.
			using (FileStream file = File.Open(SAVE_FILE, FileMode.Create)) {
				try {	// ファイルに書き込む
					file.Write(ms.ToArray(), 0, (int) ms.Length);
				}
				catch {}
				// Success is judged by comparing lengths. A write exception swallowed above leaves
				// the file short, so it is deleted and 1 is returned.
				if (file.Length == ms.Length) {	// 書き込み成功
					ret = 0;
					file.Close();
				} else {	// 書き込み失敗
					file.Close();
					File.Delete(SAVE_FILE);
				}
			}
			ms.Close();
			// 0 means written, 1 means the write fell short and the file was removed.
			return ret;
		}
		// 情報読み込み
		public static int LoadInfo()
		{	// データ読み出し
			// Returns 0 on success, 1 if the file is missing or only partly read, and 2 if the XML
			// cannot be deserialized.
			int	ret = 1;
			if (File.Exists(SAVE_FILE)) {
				using (FileStream file = File.Open(SAVE_FILE, FileMode.Open)) {
					if (file != null) {
						long	file_size = file.Length;
						byte[] bytes = new byte[file_size];
						// A single Read call; if it returns fewer bytes than the file length, ret
						// stays 1.
						int	 size = file.Read(bytes, 0, (int) file_size);
						file.Close();
						if (file_size == size) {
							// データのxmlデシリアライズ
							MemoryStream ms = new MemoryStream(bytes);
							XmlSerializer serializer = new XmlSerializer(typeof(List<Info>));
							// With a null XmlResolver, no external resources are resolved while
							// the XML is read.
							XmlReader reader = new XmlTextReader(ms) { XmlResolver = null };
							try {
								List<Info>	tmp = (List<Info>) serializer.Deserialize(reader);
								InfoGroup	inf = SearchInfoGroup(saveInfoGroup);
								// Replaces the whole save list; entries not in the file are
								// dropped. A missing save group throws here and is caught as 2.
								inf.infoList = tmp;
								ret = 0;
							} catch {
								ret = 2;
							}
							reader.Close();
							ms.Close();
						}
					}
				}
			}
			return ret;
		}
		// リプレイ情報保存
		static private string REPLAY_FILE = "/Documents/ReplayData.dat";
		/// <summary>
		/// Writes the cube field (MSIZE × MSIZE), then the init params, then frame/operation pairs
		/// for every replay slot, then two checksum words. Returns 0 on success or 1 on failure.
		/// </summary>
		public static int SaveReplay()
		{
			int ret = 1;
			// リプレイ情報へのアクセス準備
			REPLAY_INFO	replayInfo = GetInfo<REPLAY_INFO>("ReplayInfo");
			if (replayInfo != null) {
				// ドキュメントフォルダにファイルを開く
				using (FileStream fs = File.Open(REPLAY_FILE, FileMode.Create)) {
					BinaryWriter	writer = new BinaryWriter(fs);
					try {
						// The sum starts at 0xffffffff and wraps modulo 2^32, so after adding a
						// data total S it holds S − 1.
						uint	sum = 0xffffffff;
						// キューブデータを書き込む
						for (int i = 0; i < PuzzleScene.MSIZE; ++i) {
							for (int j = 0; j < PuzzleScene.MSIZE; ++j) {
								writer.Write(replayInfo.cube.field[i, j]);
								sum += (uint)(replayInfo.cube.field[i, j]);
							}
						}
						for (int i = 0; i < PuzzleScene.MAX_INIT_PARAM; ++i) {
							writer.Write(replayInfo.cube.param[i]);
							sum += (uint)(replayInfo.cube.param[i]);
						}
						// 操作コマンドを書き込む
						for (int i = 0; i < REPLAY_INFO.MAX_REPLAY_FRAME; ++i) {
							writer.Write(replayInfo.command[i].frame);
							sum += (uint)(replayInfo.command[i].frame);
							writer.Write(replayInfo.command[i].operation);
							sum += (uint)(replayInfo.command[i].operation);
						}
						// チェック用ビットを書き込む
						writer.Write(0xffffffff - sum);
						// The word written just before this one is 0xffffffff − (S − 1), which
						// wraps to −S. This word is S − 1. Example: S = 10 writes 0xfffffff6 and
						// then 9.
						writer.Write(sum);
						ret = 0;
					} catch {
						ret = 1;
					} finally {
						try {
							// Closing the BinaryWriter also closes the underlying file stream.
							writer.Close();	// ストリームを閉じる
						} catch {}
					}
				}
				// A partial replay file is removed so that LoadReplay does not read a truncated
				// file.
				if (ret != 0) {	// リプレイ情報保存できなかった場合はファイルを削除
					try {
						File.Delete(REPLAY_FILE);
					} catch {}
				}
			}
			return ret;
		}
		// リプレイ情報読み込み
		public static int LoadReplay()
		{
			// Returns 0 on success, 1 if the file is missing, and 2 on a read error or checksum
			// mismatch.
			int ret = 1;
			// ドキュメントフォルダにファイルを開く
			if (File.Exists(REPLAY_FILE)) {
				REPLAY_INFO	replayInfo = new REPLAY_INFO();
				using (FileStream fs = new FileStream(REPLAY_FILE, FileMode.Open, FileAccess.Read)) {
				using (BinaryReader reader = new BinaryReader(fs)) {
					try {
						// Starts at 0, not 0xffffffff, so adding the stored −S word gives 0 when
						// the data total matches.
						uint	sum = 0;
						// キューブデータを読み込む
						for (int i = 0; i < PuzzleScene.MSIZE; ++i) {
							for (int j = 0; j < PuzzleScene.MSIZE; ++j) {
								// Field and param values are read as 32-bit ints, so they must
								// have been written at that width.
								replayInfo.cube.field[i, j] = reader.ReadInt32();
								sum += (uint)(replayInfo.cube.field[i, j]);
							}
						}
						for (int i = 0; i < PuzzleScene.MAX_INIT_PARAM; ++i) {
							replayInfo.cube.param[i] = reader.ReadInt32();
							sum += (uint)(replayInfo.cube.param[i]);
						}
						// 操作コマンドを読み込む
						for (int i = 0; i < REPLAY_INFO.MAX_REPLAY_FRAME; ++i) {
							// Frame and operation are read as 16-bit values; the writer's field
							// types must match these widths, or every later offset shifts.
							replayInfo.command[i].frame = reader.ReadInt16();
							replayInfo.command[i].operation = reader.ReadInt16();
							sum += (uint)(replayInfo.command[i].frame);
							sum += (uint)(replayInfo.command[i].operation);
						}
						// チェック用ビットを読み込む
						sum += reader.ReadUInt32();
						uint	sum2 = reader.ReadUInt32();
						// Equal only when sum is 0. Example: data total 10 plus 0xfffffff6 wraps
						// to 0. The second word is read but not otherwise compared.
						if ((sum + sum2) == sum2) {	// エラー無し
							// Stored in the common group under the same key that SaveReplay reads.
							SetInfo<REPLAY_INFO>("ReplayInfo", replayInfo);
							ret = 0;
						} else {	// エラーあり
							ret = 2;
						}
					} catch {
						// Any exception, such as reaching end of file early on a truncated file,
						// counts as a load error.
						ret = 2;
					}
				}
				}
			}
			return ret;
		}
	}
}
