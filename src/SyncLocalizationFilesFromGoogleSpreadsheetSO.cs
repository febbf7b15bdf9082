/*
 * Editor asset holding a spreadsheet id, the sheets and save folder for localization files, and a
 * CSV export URL pattern.
 */
using UnityEngine;

using Assets.SimpleLocalization;

[CreateAssetMenu(fileName = "SyncLocalizationFilesFromGoogleSpreadsheet")]
public class SyncLocalizationFilesFromGoogleSpreadsheetSO : ScriptableObject
{
	public string TableId;
	public Sheet[] Sheets;
	public Object SaveFolder;
	const string UrlPattern = "https://docs.google.com/spreadsheets/d/{0}/export?format=csv&gid={1}";
}
