/*
 * Reads the JSON data file under the app's base directory and turns it into ScriptableObject
 * instances and plain entries. Colour schemes and sound schemes are built first and kept by name,
 * so each set can look up the schemes it names; each set may also make a purchase key that its
 * lattices share and that products later look up by name. Sets hold waves, waves hold lattices,
 * and a lattice may carry tutorial steps. Besides filling its own fields, the constructor writes
 * the store's static product list.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace StrataHost
{
	/// <summary>The game's content from src/Data/Strata.json, as the objects that Unity kept as assets.</summary>
	public class Content
	{
		/// <summary>
		/// In the order they appear in the "sets" array of the data file.
		/// </summary>
		public Set[] sets;
		public ColorScheme titleColors, hintColors;
		public SoundScheme titleSounds;
		public AudioCrumb titleSound;
		public AchievementManager.GameCenterToGoogleAchievementEntry[] achievements;

		/// <summary>
		/// Next to the running program in a "Data" folder, not in Unity's asset folders.
		/// </summary>
		public static string DataPath
		{
			get { return Path.Combine(System.AppContext.BaseDirectory, "Data", "Strata.json"); }
		}

		public static Content Load()
		{
			// The document is disposed once the constructor returns, so every value is copied out
			// of it as a string or number while building.
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(DataPath)))
				return new Content(doc.RootElement);
		}

		Content(JsonElement root)
		{
			// Keyed by the JSON property name; a duplicate name keeps only the last scheme built.
			Dictionary<string, ColorScheme> colors = new Dictionary<string, ColorScheme>();
			foreach (JsonProperty p in root.GetProperty("colorSchemes").EnumerateObject())
			{
				ColorScheme scheme = ScriptableObject.CreateInstance<ColorScheme>();
				scheme.name = p.Name;
				List<Color> list = new List<Color>();
				foreach (JsonElement c in p.Value.EnumerateArray())
				{
					// Substring(1) drops the leading character before parsing the rest as hex; for
					// example "#FF8000" gives 0xFF8000, which becomes red 1, green 128/255 ≈ 0.502
					// and blue 0, with alpha left at 1.
					int rgb = System.Convert.ToInt32(c.GetString().Substring(1), 16);
					list.Add(new Color((rgb >> 16) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f));
				}
				scheme.colors = list.ToArray();
				colors[p.Name] = scheme;
			}
			Dictionary<string, SoundScheme> sounds = new Dictionary<string, SoundScheme>();
			foreach (JsonProperty p in root.GetProperty("soundSchemes").EnumerateObject())
			{
				SoundScheme scheme = ScriptableObject.CreateInstance<SoundScheme>();
				scheme.name = p.Name;
				// Each of these lists must be present in the scheme as an array, even an empty
				// one, or GetProperty throws.
				scheme.lineNotes = Crumbs(p.Value, "lineNotes");
				scheme.mutedNotes = Crumbs(p.Value, "mutedNotes");
				scheme.goodBloops = Crumbs(p.Value, "goodBloops");
				scheme.badBloops = Crumbs(p.Value, "badBloops");
				scheme.transitionStings = Crumbs(p.Value, "transitionStings");
				scheme.waveAppearStings = Crumbs(p.Value, "waveAppearStings");
				scheme.winStings = Crumbs(p.Value, "winStings");
				scheme.perfect = Crumb(p.Value.GetProperty("perfect"));
				sounds[p.Name] = scheme;
			}
			// The data must define schemes named "Title" and "Hints", or the indexer throws
			// KeyNotFoundException.
			titleColors = colors["Title"];
			hintColors = colors["Hints"];
			titleSounds = sounds["Title"];
			titleSound = Crumb(root.GetProperty("titleSound"));

			Dictionary<string, PurchaseKey> keys = new Dictionary<string, PurchaseKey>();
			List<Set> setList = new List<Set>();
			foreach (JsonElement s in root.GetProperty("sets").EnumerateArray())
			{
				Set set = ScriptableObject.CreateInstance<Set>();
				set.name = set.setName = s.GetProperty("setName").GetString();
				// A set naming a scheme that isn't defined throws here, so schemes must precede
				// this loop.
				set.colorScheme = colors[s.GetProperty("colorScheme").GetString()];
				set.soundScheme = sounds[s.GetProperty("soundScheme").GetString()];
				set.defaultStatus = (SetStatus)System.Enum.Parse(typeof(SetStatus), s.GetProperty("defaultStatus").GetString());
				set.deployed = true;
				PurchaseKey key = null;
				JsonElement k;
				// A set's key is both stored by name for the products and passed to all its
				// lattices; if two sets name the same key, the dictionary keeps the second's
				// instance while the first set's lattices keep their own.
				if (s.TryGetProperty("purchaseKey", out k)) key = keys[k.GetString()] = PurchaseKey(k.GetString());
				List<Wave> waves = new List<Wave>();
				foreach (JsonElement w in s.GetProperty("waves").EnumerateArray())
				{
					List<Lattice> lattices = new List<Lattice>();
					foreach (JsonElement l in w.GetProperty("lattices").EnumerateArray())
						lattices.Add(Lattice(l, set.colorScheme, key));
					// A wave's size comes straight from the data and is not checked against its
					// number of lattices.
					waves.Add(new Wave { size = w.GetProperty("size").GetInt32(), lattices = lattices.ToArray() });
				}
				set.waves = waves.ToArray();
				setList.Add(set);
			}
			sets = setList.ToArray();

			List<GoogleProductStore.GoogleProduct> products = new List<GoogleProductStore.GoogleProduct>();
			foreach (JsonElement p in root.GetProperty("products").EnumerateArray())
			{
				JsonElement v;
				products.Add(new GoogleProductStore.GoogleProduct
				{
					product_id = p.GetProperty("product_id").GetString(),
					purchaseKey = p.TryGetProperty("purchaseKey", out v) ? keys[v.GetString()] : null,
					hints = p.TryGetProperty("hints", out v) ? v.GetInt32() : 0
				});
			}
			// A static field on the store, so loading content twice replaces the list for every
			// user of the store.
			GoogleProductStore.products = products.ToArray();

			List<AchievementManager.GameCenterToGoogleAchievementEntry> entries = new List<AchievementManager.GameCenterToGoogleAchievementEntry>();
			foreach (JsonElement a in root.GetProperty("achievements").EnumerateArray())
				entries.Add(new AchievementManager.GameCenterToGoogleAchievementEntry { gameCenterID = a.GetProperty("gameCenterID").GetString(), googleID = a.GetProperty("googleID").GetString() });
			achievements = entries.ToArray();
		}

		static PurchaseKey PurchaseKey(string key)
		{
			PurchaseKey purchaseKey = ScriptableObject.CreateInstance<PurchaseKey>();
			purchaseKey.name = purchaseKey.key = key;
			return purchaseKey;
		}

		static Lattice Lattice(JsonElement l, ColorScheme colors, PurchaseKey key)
		{
			Lattice lattice = ScriptableObject.CreateInstance<Lattice>();
			lattice.name = lattice.key = l.GetProperty("key").GetString();
			lattice.colorScheme = colors;
			lattice.purchaseKey = key;
			lattice.deployed = true;
			List<RowAction> actions = new List<RowAction>();
			foreach (JsonElement a in l.GetProperty("rowActions").EnumerateArray())
				actions.Add(new RowAction { rowIndex = a[0].GetInt32(), colorIndex = a[1].GetInt32() });
			lattice.rowActions = actions.ToArray();
			// Runs only after rowActions is assigned, on the same array.
			lattice.InflateFromRowActions(lattice.rowActions);
			JsonElement t;
			// A lattice without a "tutorial" property keeps its tutorial field unset.
			if (l.TryGetProperty("tutorial", out t))
			{
				lattice.tutorial = ScriptableObject.CreateInstance<Tutorial>();
				List<Tutorial.TutorialAction> steps = new List<Tutorial.TutorialAction>();
				foreach (JsonElement a in t.EnumerateArray())
					steps.Add(new Tutorial.TutorialAction
					{
						actionType = (ActionType)System.Enum.Parse(typeof(ActionType), a.GetProperty("actionType").GetString()),
						lineIndex = a.GetProperty("lineIndex").GetInt32(),
						colorIndex = a.GetProperty("colorIndex").GetInt32(),
						text = a.GetProperty("text").GetString(),
						delayToNextAction = a.GetProperty("delayToNextAction").GetSingle()
					});
				lattice.tutorial.tutorialActions = steps.ToArray();
			}
			return lattice;
		}

		static AudioCrumb[] Crumbs(JsonElement scheme, string name)
		{
			List<AudioCrumb> list = new List<AudioCrumb>();
			foreach (JsonElement c in scheme.GetProperty(name).EnumerateArray()) list.Add(Crumb(c));
			return list.ToArray();
		}

		static AudioCrumb Crumb(JsonElement c)
		{
			const int frequency = 44100;
			// The sample count is the length in seconds times 44100, truncated: a 0.5-second crumb
			// gives 22050 mono samples; the clip gets a name and length only, with no sample data
			// written here.
			AudioClip clip = AudioClip.Create(c.GetProperty("clip").GetString(), (int)(c.GetProperty("length").GetSingle() * frequency), 1, frequency, false, false);
			return new AudioCrumb { clip = clip, volume = c.GetProperty("volume").GetSingle() };
		}
	}
}
