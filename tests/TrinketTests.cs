/*
 * Runs the host once, in the static constructor, with console output captured, then checks the
 * printed picker reloads and the icon the plug-in cached. The config folder is deleted first, so
 * no files from an earlier run remain there.
 */
using UnityEngine;
using Xunit;

namespace ItemBuffTrinkets
{
    public class TrinketTests
    {
        private static readonly string Output;

        static TrinketTests()
        {
            try { Directory.Delete("game/BepInEx/config/ItemBuffTrinkets", true); } catch (DirectoryNotFoundException) { }
            var output = new StringWriter();
            Console.SetOut(output);
            Program.Main(["game", typeof(Plugin).Assembly.Location]);
            Output = output.ToString();
        }

        [Fact]
        public void LoadsThenPickerOffersTrinketsOnceVendingOnesAfterStartAndListsThem()
        {
            // Index 0 holds the output before the first reload, index 1 the first reload plus the
            // vending logging, and index 2 the reload after the machine started.
            string[] reloads = Output.Split("Trinket picker:");
            Assert.Contains("Item Buff Trinkets loaded.", reloads[0]);
            Assert.DoesNotContain("Grub:", reloads[1]);
            // Split giving two pieces means "Soda:" occurs exactly once in that reload.
            Assert.Equal(2, reloads[2].Split("Soda:").Length);
            Assert.Contains("Soda: Increases walking speed by 0.125. [walkSpeed 0.125] score bonus 0.25", reloads[2]);
            Assert.Contains("[climbSpeed 0.25]", reloads[2]);
            Assert.Contains("Decreases walking speed by 0.05.", reloads[2]);
            Assert.Contains("staminaRegen by 0.1. Increases gooped by 0.5.", reloads[2]);
            Assert.Contains("Item prefab: Rope", reloads[0]);
            Assert.Contains("Vending entry: Grub", reloads[1]);
        }

        [Fact]
        public void IconLosesBackgroundAndBorderGreysAndCachedIconIsUsedAsItIs()
        {
            var icon = new Texture2D(2, 2);
            icon.LoadImage(File.ReadAllBytes(Plugin.CacheDir + "/Soda.png"));
            // corner, frame, shadow, frame grey in the item; outline
            Assert.Equal(new byte[] { 0, 0, 0, 0, 255 }, new[] { 0, 5, 245, 119, 68 }.Select(i => icon.GetPixels32()[i].a));
            Assert.Equal(new Color32(200, 40, 40, 255), icon.GetPixels32()[85]);
            File.WriteAllBytes(Plugin.CacheDir + "/Cached.png", new Texture2D(3, 3).EncodeToPNG());
            TrinketFactory.LoadCache();
            // A new name makes Build call Make instead of reusing a stored trinket, and a width of
            // 3 shows that the cached PNG was used.
            CL_AssetManager.items[0].itemName = "Cached";
            Assert.Equal(3, TrinketFactory.Build(false)[0].icon.texture.width);
        }
    }
}
