using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;

namespace ItemBuffTrinkets
{
    [BepInPlugin(Guid, "Item Buff Trinkets", "1.1.2")]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "local.whiteknuckle.itembufftrinkets";

        /// <summary>
        /// Settings are held in static fields so other classes can read them without a Plugin
        /// instance; they stay null until Awake binds them.
        /// </summary>
        internal static ManualLogSource Log;
        internal static ConfigEntry<float> BuffStrength;
        internal static ConfigEntry<float> ScoreMultiplierBonus;
        internal static ConfigEntry<int> BackgroundTolerance;
        internal static ConfigEntry<bool> RemoveFovBuffs;
        internal static ConfigEntry<string> ScreenEffectBuffs;
        internal static ConfigEntry<bool> DebugItems;
        internal static ConfigEntry<bool> ShowNumbers;
        internal static ConfigEntry<string> PillEffectBuffs;
        /// <summary>
        /// Holds the ids from both ScreenEffectBuffs and PillEffectBuffs, with case ignored, so
        /// "Roided" and "roided" count as the same id.
        /// </summary>
        internal static HashSet<string> ScreenEffectSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static ConfigEntry<int> GrayTolerance;
        internal static string CacheDir;

        private void Awake()
        {
            // Log is assigned first so that anything called later in Awake can already write to
            // it.
            Log = Logger;
            BuffStrength = Config.Bind("General", "BuffStrength", 1.0f,
                "Multiplier applied to every buff amount copied from the item. 1.0 = the item's full buff, but permanent. Lower values make the trinkets weaker.");
            ScoreMultiplierBonus = Config.Bind("General", "ScoreMultiplierBonus", 0f,
                "Score multiplier bonus attached to each generated trinket (0 = no change to score).");
            RemoveFovBuffs = Config.Bind("General", "RemoveFovBuffs", true,
                "Leave out the camera field-of-view part of the item buffs (addFOV / addZoomFOV), which otherwise grows with every stacked trinket.");
            ScreenEffectBuffs = Config.Bind("General", "ScreenEffectBuffs", "roided,bloodied,gooped_screen,gooped",
                "Comma separated buff ids that are left out of the trinkets because they only cause screen effects (red vignette, grub goop on the screen). Other ids you can add: pilled, boosted, unbound, poisoned, freezing, warming. Clear the value to keep every screen effect. The log shows the ids of each trinket's buff.");
            ShowNumbers = Config.Bind("Descriptions", "ShowNumbers", false,
                "Add the buff amounts to the description (e.g. \"walking speed by 0.25\"). Off = wiki-style text only.");
            DebugItems = Config.Bind("Debug", "LogItemsAndVending", false,
                "Write every item prefab and vending machine entry to the log (helps to find an item's real name). Turn off when done.");
            PillEffectBuffs = Config.Bind("General", "PillEffectBuffs", "pilled,sway,swaySpeed,intoxication",
                "More buff ids left out for their visual effect: the pill vignette and the camera sway / drunk look. Clear the value to keep the pill visuals.");

            // Joining both lists with a comma lets one Split cover them. Each entry is trimmed and
            // blanks are skipped, so an empty setting adds nothing. For example, "roided,
            // bloodied" plus an empty second list gives "roided, bloodied,", which yields
            // {"roided","bloodied"}. The values are read only once here, so later changes to these
            // settings need a restart to take effect.
            foreach (string c in (ScreenEffectBuffs.Value + "," + PillEffectBuffs.Value).Split(','))
                if (c.Trim().Length > 0) ScreenEffectSet.Add(c.Trim());

            BackgroundTolerance = Config.Bind("Images", "BackgroundTolerance", 40,
                "How different (0-255 per colour channel) a pixel may be from the image's background colour and still be removed. " +
                "Raise it if a background is left over, lower it if the item gets eaten. After changing it, delete the 'icons' cache folder next to the config file.");
            GrayTolerance = Config.Bind("Images", "GrayTolerance", 24,
                "How colourful a pixel may be (max channel minus min channel) and still count as a grey background pixel. 0 = only pure greys. " +
                "Grey shades that appear on the image border are removed everywhere in the picture. Delete the 'icons' cache folder after changing it.");

            // The icon cache sits under the BepInEx config folder, in ItemBuffTrinkets/icons. This
            // is the folder the Images setting descriptions tell users to delete.
            CacheDir = Path.Combine(Path.Combine(Paths.ConfigPath, "ItemBuffTrinkets"), "icons");
            // Any error while creating the folder is swallowed, so Awake still goes on to load the
            // cache and apply the patches.
            try { Directory.CreateDirectory(CacheDir); } catch { }

            // Called only after CacheDir is set and the folder creation has been attempted.
            TrinketFactory.LoadCache();

            // PatchAll applies every Harmony patch class in this assembly, using the plugin Guid
            // as the Harmony id. It runs last, so patched code finds the settings and the cache
            // already set up.
            new Harmony(Guid).PatchAll(typeof(Plugin).Assembly);
            Log.LogInfo("Item Buff Trinkets loaded.");
        }
    }
}
