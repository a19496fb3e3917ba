// Stand-in for the game and its host: Main(game folder, plug-in dlls) starts the plug-ins, then the game,
// from items.txt and vending.txt (lines "Name buffId amount ...") and Name.png icons.
using System.Globalization;
using System.Reflection;
using BepInEx;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        CL_AssetManager.gameFolder = args[0];
        Paths.ConfigPath = Path.Combine(args[0], "BepInEx/config");
        // Creates each plug-in with Activator and calls its non-public Awake directly, whereas
        // BepInEx adds a plug-in as a component to a GameObject and Unity then calls Awake.
        foreach (Type type in args.Skip(1).SelectMany(dll => Assembly.LoadFrom(dll).GetTypes()).Where(type => type.IsSubclassOf(typeof(BaseUnityPlugin))))
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(type), null);
        CL_AssetManager.InitializeDatabases();
        var picker = new UI_TrinketPicker();
        picker.ReloadTrinkets();
        new ENV_VendingMachine { items = CL_AssetManager.Read("vending.txt") }.Start();
        picker.ReloadTrinkets();
    }
}

public class Buff
{
    public string id;
    public float amount;
}

public class Item
{
    public string itemName;
    public Sprite icon;
    public List<Buff> buffs;
}

public class Trinket
{
    public string title, description;
    public List<Buff> buffs;
    public float scoreMultiplierBonus;
    public Sprite icon;
}

public class TrinketList
{
    public List<Trinket> trinkets = [];
}

public class M_Gamemode
{
    public TrinketList availableTrinkets = new();
}

public class UI_TrinketPicker
{
    private M_Gamemode currentGamemode = new();

    public void ReloadTrinkets()
    {
        Console.WriteLine("Trinket picker:");
        foreach (Trinket trinket in currentGamemode.availableTrinkets.trinkets)
            Console.WriteLine($"  {trinket.title}: {trinket.description} [{string.Join(", ", trinket.buffs.Select(buff => buff.id + " " + buff.amount))}]"
                + $" score bonus {trinket.scoreMultiplierBonus}, icon {trinket.icon.texture.width}x{trinket.icon.texture.height}");
    }
}

public class CL_AssetManager
{
    public static string gameFolder;
    public static List<Item> items;

    public static void InitializeDatabases() => items = Read("items.txt");

    public static List<Item> Read(string file) => File.ReadAllLines(Path.Combine(gameFolder, file)).Select(line => line.Split(' ')).Select(words =>
    {
        var icon = new Texture2D(2, 2);
        icon.LoadImage(File.ReadAllBytes(Path.Combine(gameFolder, words[0] + ".png")));
        return new Item
        {
            itemName = words[0],
            icon = Sprite.Create(icon, new Rect(), new Vector2()),
            buffs = words.Skip(1).Chunk(2).Select(pair => new Buff { id = pair[0], amount = float.Parse(pair[1], CultureInfo.InvariantCulture) }).ToList(),
        };
    }).ToList();
}

public class ENV_VendingMachine
{
    public List<Item> items;

    public void Start() { }
}
