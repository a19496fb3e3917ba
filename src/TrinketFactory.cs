/*
 * Turns game items that carry buffs into trinkets for the trinket picker. Build walks the asset
 * manager's items plus the items that OnVendingStart gathered, so vending items appear only in a
 * Build that runs after a machine has started. Each item name gets one trinket, which Make builds
 * once and Build then reuses. Make takes the icon from the PNGs that LoadCache read, or else
 * strips the background from the item's icon and writes the result to the cache folder.
 */
using UnityEngine;

namespace ItemBuffTrinkets
{
    internal static class TrinketFactory
    {
        /// <summary>Handed back by every build, for the picker's Contains.</summary>
        private static readonly Dictionary<string, Trinket> Trinkets = [];
        /// <summary>
        /// Never cleared, so vending items stay in every later Build.
        /// </summary>
        private static readonly HashSet<Item> VendingItems = [];
        private static readonly Dictionary<string, Texture2D> CachedIcons = [];
        private static readonly Dictionary<string, string> BuffWords = new()
        {
            { "walkSpeed", "walking speed" }, { "climbSpeed", "climbing speed" }, { "jumpHeight", "jump height" },
        };

        internal static void LoadCache()
        {
            foreach (string file in Directory.Exists(Plugin.CacheDir) ? Directory.GetFiles(Plugin.CacheDir, "*.png") : [])
            {
                var icon = new Texture2D(2, 2);
                if (icon.LoadImage(File.ReadAllBytes(file))) CachedIcons[Path.GetFileNameWithoutExtension(file)] = icon;
            }
        }

        internal static List<Trinket> Build(bool early)
        {
            List<Trinket> trinkets = [];
            foreach (Item item in CL_AssetManager.items.Concat(VendingItems))
            {
                // The early flag only turns on logging of every item name.
                if (early && Plugin.DebugItems.Value) Plugin.Log.LogInfo("Item prefab: " + item.itemName);
                if (item.buffs.Count == 0) continue;
                if (!Trinkets.ContainsKey(item.itemName)) Trinkets[item.itemName] = Make(item);
                // An item met twice, or found in both sources, is added once per occurrence, each
                // time as the same object.
                trinkets.Add(Trinkets[item.itemName]);
            }
            return trinkets;
        }

        internal static void OnVendingStart(ENV_VendingMachine machine)
        {
            foreach (Item item in machine.items)
            {
                if (Plugin.DebugItems.Value) Plugin.Log.LogInfo("Vending entry: " + item.itemName);
                VendingItems.Add(item);
            }
        }

        private static Trinket Make(Item item)
        {
            // Copies the buffs and leaves the item's own list untouched; amounts scale by
            // BuffStrength, so 0.25 at strength 0.5 gives 0.125.
            List<Buff> buffs = item.buffs
                .Where(buff => !(Plugin.RemoveFovBuffs.Value && buff.id is "addFOV" or "addZoomFOV") && !Plugin.ScreenEffectSet.Contains(buff.id))
                .Select(buff => new Buff { id = buff.id, amount = buff.amount * Plugin.BuffStrength.Value })
                .ToList();
            Plugin.Log.LogInfo("Trinket " + item.itemName + " buffs: " + string.Join(", ", buffs.Select(buff => buff.id)));
            if (!CachedIcons.TryGetValue(item.itemName, out Texture2D icon))
            {
                icon = RemoveBackground(item.icon.texture);
                // A failed write only logs a warning; the trinket still gets the stripped icon.
                try { File.WriteAllBytes(Path.Combine(Plugin.CacheDir, item.itemName + ".png"), icon.EncodeToPNG()); }
                catch (Exception e) { Plugin.Log.LogWarning("Icon not cached: " + e.Message); }
            }
            // A negative amount reads Decreases, with Math.Abs dropping its sign, and zero or
            // above reads Increases, so walkSpeed -0.05 gives "Decreases walking speed by 0.05."
            return new Trinket
            {
                title = item.itemName,
                description = string.Join(" ", buffs.Select(buff => (buff.amount < 0 ? "Decreases " : "Increases ")
                    + (BuffWords.TryGetValue(buff.id, out string words) ? words : buff.id)
                    + (Plugin.ShowNumbers.Value ? " by " + Math.Abs(buff.amount) : "") + ".")),
                buffs = buffs,
                scoreMultiplierBonus = Plugin.ScoreMultiplierBonus.Value,
                icon = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f)),
            };
        }

        /// <summary>
        /// Clears the alpha of every pixel whose RGB equals a grey frame colour, or lies within
        /// BackgroundTolerance of pixels[0] on every channel: at tolerance 10, a (255,255,255)
        /// first pixel clears (250,248,251) but keeps (200,40,40).
        /// </summary>
        private static Texture2D RemoveBackground(Texture2D source)
        {
            Color32[] pixels = source.GetPixels32();
            int width = source.width, tolerance = Plugin.BackgroundTolerance.Value;
            Color32 background = pixels[0];
            // A frame pixel lies in the first or last row or column, and it counts as grey when
            // its largest channel minus its smallest is within GrayTolerance.
            var borderGrays = pixels
                .Where((pixel, i) => (i % width == 0 || i % width == width - 1 || i < width || i >= pixels.Length - width)
                    && Math.Max(pixel.r, Math.Max(pixel.g, pixel.b)) - Math.Min(pixel.r, Math.Min(pixel.g, pixel.b)) <= Plugin.GrayTolerance.Value)
                .Select(pixel => (pixel.r, pixel.g, pixel.b)).ToHashSet();
            var result = new Texture2D(width, source.height);
            result.SetPixels32(pixels.Select(pixel => borderGrays.Contains((pixel.r, pixel.g, pixel.b)) || Math.Abs(pixel.r - background.r) <= tolerance
                && Math.Abs(pixel.g - background.g) <= tolerance && Math.Abs(pixel.b - background.b) <= tolerance ? pixel with { a = 0 } : pixel).ToArray());
            result.Apply();
            return result;
        }
    }
}
