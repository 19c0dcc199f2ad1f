using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Pritalor
{
	/// <summary>
	/// パッド入力管理クラス
	/// </summary>
	public class Input
	{
		/// <summary>
		/// GamePad情報を更新する
		/// </summary>
		public static void Update()
		{
			// Only controller 0 is read. Call this once per frame before any PadInfo query.
			padData = GamePad.GetData(0);

			// Each key repeat reads the pad data just fetched.
			foreach (PadInfo.KeyRepeat kr in keyRepeatList) {
				kr.Update();
			}
		}

		/// <summary>
		/// 入力が変化していないキーリピートのタイマーを加算する
		/// </summary>
		public static void UpdateKeyRepeatTimer()
		{
			foreach (PadInfo.KeyRepeat kr in keyRepeatList) {
				kr.UpdateKeyRepeatTimer();
			}
		}

		/// <summary>
		/// キーリピートリストに追加する
		/// </summary>
		/// <param name="repeat">キーリピートハンドラ</param>
		public static void AddKeyRepeat(PadInfo.KeyRepeat repeat)
		{
			keyRepeatList.Add(repeat);
		}

		/// <summary>
		/// キーリピートリストから削除する
		/// </summary>
		/// <param name="repeat">KeyRepeatハンドラ</param>
		public static void RemoveKeyRepeat(PadInfo.KeyRepeat repeat)
		{
			keyRepeatList.Remove(repeat);
		}

		/// <summary>
		/// パッドのデータを返す
		/// </summary>
		/// <returns>GamePadData</returns>
		public static GamePadData GetPadData()
		{
			if (inputEnable) {
				return padData;
			} else return padNoData;
		}

		/// <summary>
		/// 入力を有効にする
		/// </summary>
		public static void KeyEnable()
		{
			inputEnable = true;
		}

		/// <summary>
		/// 入力を無効にする
		/// </summary>
		public static void KeyDisenable()
		{
			inputEnable = false;
		}

		/// <summary>
		/// 入力が禁止されているかチェック
		/// </summary>
		/// <returns>trueなら入力可</returns>
		public static bool IsKeyEnable()
		{
			return inputEnable;
		}
		
		// パッドの状態
		private static GamePadData padData;
		// 入力状態
		private static bool inputEnable = true;
		// パッドデータ
		private static GamePadData padNoData = new GamePadData();
		// キーリピートリスト
		private static List<PadInfo.KeyRepeat> keyRepeatList = new List<PadInfo.KeyRepeat>();
	}
}
