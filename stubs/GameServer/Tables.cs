// Stand-in for the game's server: the game's own data tables (Resources/Json/*.json, shape {"item":[{..},..]}),
// read so that the server's answers name buildings, roles, items and recipes the game knows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public class Row
	{
		readonly Dictionary<string, JsonElement> fields = new Dictionary<string, JsonElement>();

		public Row(JsonElement e)
		{
			foreach (JsonProperty p in e.EnumerateObject()) fields[p.Name] = p.Value.Clone();
		}

		public bool Has(string name) => fields.ContainsKey(name);

		public string Str(string name, string def = null)
		{
			if (!fields.TryGetValue(name, out JsonElement v)) return def;
			switch (v.ValueKind)
			{
				case JsonValueKind.String: return v.GetString();
				case JsonValueKind.Null: return def;
				default: return v.GetRawText();
			}
		}

		public int Int(string name, int def = 0)
		{
			string s = Str(name);
			if (s == null) return def;
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
			if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return (int)d;
			return def;
		}

		public float Float(string name, float def = 0)
		{
			string s = Str(name);
			return s != null && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : def;
		}
	}

	public class Tables
	{
		readonly Dictionary<string, List<Row>> tables = new Dictionary<string, List<Row>>();

		public List<Row> this[string name] => tables.TryGetValue(name, out List<Row> rows) ? rows : new List<Row>();

		/// <summary>Reads every Json table from the first folder found: next to the program, or src/Resources/Json above it.</summary>
		public static Tables Load(string dir = null)
		{
			Tables t = new Tables();
			dir = dir ?? FindDir();
			if (dir == null) return t;
			JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
			foreach (string file in Directory.GetFiles(dir, "*.json"))
			{
				try
				{
					using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options);
					if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("item", out JsonElement items)
						&& items.ValueKind == JsonValueKind.Array)
					{
						t.tables[Path.GetFileNameWithoutExtension(file)] = items.EnumerateArray()
							.Where(e => e.ValueKind == JsonValueKind.Object).Select(e => new Row(e)).ToList();
					}
				}
				catch (JsonException)
				{
				}
			}
			return t;
		}

		static string FindDir()
		{
			string here = Path.Combine(AppContext.BaseDirectory, "Resources", "Json");
			if (Directory.Exists(here)) return here;
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string p = Path.Combine(d.FullName, "src", "Resources", "Json");
					if (Directory.Exists(p)) return p;
				}
			}
			return null;
		}

		public Row Building(int id) => this["building"].FirstOrDefault(r => r.Int("BuildingID") == id);

		public Row Role(int id) => this["role"].FirstOrDefault(r => r.Int("RoleID") == id);

		public Row Recipe(string id) => this["list"].FirstOrDefault(r => r.Str("ProductID") == id);

		public Row Soil(int row) => this["soil"].FirstOrDefault(r => r.Int("id") == row);

		public bool HasItem(string id) => this["item"].Any(r => r.Str("ItemID") == id);

		/// <summary>Lowest level row of a building type (the one a new building of that type starts at).</summary>
		public Row FirstOfType(int type, Func<Row, bool> also = null) => this["building"]
			.Where(r => r.Int("BuildingType") == type && (also == null || also(r)))
			.OrderBy(r => r.Int("BuildingLevel")).ThenBy(r => r.Int("BuildingID")).FirstOrDefault();

		public float Config(string key, float def)
		{
			Row r = this["config"].FirstOrDefault(c => c.Str("key") == key);
			return r != null ? r.Float("value", def) : def;
		}

		/// <summary>Roles no building uses as its tower unit: the ones a player can own as monster or hero.</summary>
		public List<Row> OwnableRoles()
		{
			HashSet<int> towers = new HashSet<int>(this["building"].Select(b => b.Int("MonsterID", -1)));
			return this["role"].Where(r => !towers.Contains(r.Int("RoleID"))).ToList();
		}

		public static (int w, int h) Size(Row building)
		{
			string[] p = (building?.Str("Place") ?? "1|1").Split('|');
			int w = p.Length > 0 && int.TryParse(p[0], out int a) && a > 0 ? a : 1;
			int h = p.Length > 1 && int.TryParse(p[1], out int b) && b > 0 ? b : 1;
			return (w, h);
		}
	}
}
