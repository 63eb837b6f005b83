using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks up UI texts (or sprite names) by key in the Localization table (Resources/Localization),
/// in the language chosen in the settings (SaveData.SettingLanguage: 0 Japanese, 1 English).
/// </summary>
public static class LocalizationCustom
{
	public enum LocalizeType
	{
		Normal
	}

	const string TableName = "Localization";

	static LocalizationTable table;

	static LocalizationTable Table
	{
		get
		{
			if (table == null) table = Resources.Load<LocalizationTable>(TableName);
			return table;
		}
	}

	/// <summary>The current language, as named in the table's header.</summary>
	static string Language
	{
		get { return SaveData.SettingLanguage == SaveData.Language.Japanese ? LocalizeEnum.Japanese : LocalizeEnum.English; }
	}

	/// <summary>True while texts are shown in Japanese.</summary>
	public static bool Japanese(LocalizeType type)
	{
		return Language == LocalizeEnum.Japanese;
	}

	/// <summary>
	/// Makes the named language current (saved as SaveData.SettingLanguage, the column index in the
	/// table's header); a language the table lacks is ignored.
	/// </summary>
	public static void SetLanguage(string language, LocalizeType type)
	{
		int index = Table.languages.IndexOf(language);
		if (index < 0) return;
		if (SaveData.SettingLanguage != index) SaveData.SettingLanguage = index;
	}

	/// <summary>The key's text in the current language, or null when the table has none.</summary>
	public static string Get(string key, LocalizeType type)
	{
		int column = Table.languages.IndexOf(Language);
		LocalizationTable.Entry entry = Table.entries.Find(e => e.key == key);
		if (entry == null || column < 0 || column >= entry.texts.Count) return null;
		return entry.texts[column];
	}
}

/// <summary>
/// The Localization table: the languages in column order, and one entry per key with a text for
/// each language.
/// </summary>
public class LocalizationTable : ScriptableObject
{
	[Serializable]
	public class Entry
	{
		public string key;
		public List<string> texts = new List<string>();
	}

	public List<string> languages = new List<string>();
	public List<Entry> entries = new List<Entry>();
}
