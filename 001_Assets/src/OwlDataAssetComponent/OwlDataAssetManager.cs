/*
 * Holds master-data tables as lists of rows, each row a dictionary from column name to cell text.
 * A table is parsed lazily from the built-in Resources text the first time GetTable meets its
 * name. UpdateDB replaces it with the text asset from a downloaded bundle. Every lookup goes
 * through GetTable, so a replaced table is used from then on.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OwlDataAssetComponent {
	// 마스터 데이터 테이블 (탭 구분 텍스트, 첫 줄 = 열 이름). 처음엔 Resources 의 내장 테이블, 이후 UpdateDB 로 교체.
	public class OwlDataAssetManager {
		private static readonly OwlDataAssetManager instance = new OwlDataAssetManager();
		public static OwlDataAssetManager Instance {
			get { return instance; }
		}
		
		private Dictionary<string, List<Dictionary<string, string>>> tables = new Dictionary<string, List<Dictionary<string, string>>>();
		
		// 번들에서 테이블 하나를 읽어 교체한다.
		public void UpdateDB (AssetBundle bundle, string tableName) {
			// When this runs before the first lookup of the table, the built-in copy is never
			// read.
			tables[tableName] = Parse ((bundle.Load (tableName) as TextAsset).text);
		}
		
		// column == value 인 행의 복사본, 0..n-1
		public Dictionary<int, Dictionary<string, string>> FindData (string tableName, string column, string value) {
			Dictionary<int, Dictionary<string, string>> found = new Dictionary<int, Dictionary<string, string>>();
			foreach (Dictionary<string, string> row in GetTable (tableName)) {
				// A column name not in the header throws KeyNotFoundException here.
				if (row[column] == value) {
					found.Add (found.Count, new Dictionary<string, string>(row));
				}
			}
			return found;
		}
		
		public Dictionary<string, string> GetDataRow (string tableName, string id) {
			Dictionary<int, Dictionary<string, string>> found = FindData (tableName, "id", id);
			// When ids repeat, the first row in table order wins; no match gives null.
			return found.Count > 0 ? found[0] : null;
		}
		
		public string GetDataById (string tableName, string column, string id) {
			Dictionary<string, string> row = GetDataRow (tableName, id);
			return row != null ? row[column] : null;
		}
		
		public List<string> GetStringDataAll (string tableName, string column) {
			List<string> values = new List<string>();
			foreach (Dictionary<string, string> row in GetTable (tableName)) {
				values.Add (row[column]);
			}
			return values;
		}
		
		public int GetDBDataCount (string tableName) {
			return GetTable (tableName).Count;
		}
		
		private List<Dictionary<string, string>> GetTable (string tableName) {
			if (!tables.ContainsKey (tableName)) {
				TextAsset builtIn = Resources.Load (tableName) as TextAsset;
				// A missing resource parses from an empty string: one empty column name and no
				// rows.
				tables[tableName] = Parse (builtIn != null ? builtIn.text : string.Empty);
			}
			return tables[tableName];
		}
		
		private static List<Dictionary<string, string>> Parse (string text) {
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			string[] lines = text.Replace ("\r", string.Empty).Split ('\n');
			string[] columns = lines[0].Split ('\t');
			for (int i = 1; i < lines.Length; i++) {
				// Blank lines, including the one after a trailing newline, are skipped. Every
				// other line needs at least as many tab-separated cells as the header; extra cells
				// are dropped.
				if (lines[i].Length == 0) {
					continue;
				}
				string[] cells = lines[i].Split ('\t');
				Dictionary<string, string> row = new Dictionary<string, string>();
				for (int j = 0; j < columns.Length; j++) {
					row.Add (columns[j], cells[j]);
				}
				rows.Add (row);
			}
			return rows;
		}
	}
}
