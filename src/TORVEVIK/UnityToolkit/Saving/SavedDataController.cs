using UnityEngine;

namespace TORVEVIK.UnityToolkit.Saving
{
	/// <summary>
	/// Keeps the game's saved data as JSON under one PlayerPrefs key, the name of T. The data is
	/// loaded the first time it is read, so any Awake may read it.
	/// </summary>
	public class SavedDataController<T> : MonoBehaviour
		where T : class, new()
	{
		static readonly string prefsKey = typeof(T).Name;

		private T savedData;

		public T SavedData
		{
			get
			{
				if (savedData == null)
					Load();
				return savedData;
			}
		}

		public void SaveData()
		{
			PlayerPrefs.SetString(prefsKey, JsonUtility.ToJson(SavedData));
		}

		/// <summary>
		/// Starts over from new initial data, and saves it.
		/// </summary>
		public void ResetData()
		{
			savedData = CreateInitialData();
			SaveData();
		}

		/// <summary>
		/// Fills the data of a new player.
		/// </summary>
		protected virtual void FillInitialData(T initialData)
		{
		}

		void Load()
		{
			savedData = PlayerPrefs.HasKey(prefsKey)
				? JsonUtility.FromJson<T>(PlayerPrefs.GetString(prefsKey))
				: CreateInitialData();
		}

		T CreateInitialData()
		{
			var data = new T();
			FillInitialData(data);
			return data;
		}
	}
}
