/*
 * Three Harmony patches feed TrinketFactory's trinkets into the game: a build after the asset
 * databases load, an append to the current gamemode's trinket list before the picker reloads, and
 * a hand-off of each vending machine on Start. Errors are logged, never rethrown, so the game's
 * own methods keep running.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using BepInEx.Logging;

namespace ItemBuffTrinkets
{
    [HarmonyPatch(typeof(UI_TrinketPicker), "ReloadTrinkets")]
    internal static class TrinketPickerPatch
    {
        /// <summary>
        /// Harmony fills this parameter from the picker's private currentGamemode field, matched by
        /// the three-underscore name.
        /// </summary>
        private static void Prefix(M_Gamemode ___currentGamemode)
        {
            try
            {
                List<Trinket> list = ___currentGamemode != null && ___currentGamemode.availableTrinkets != null
                    ? ___currentGamemode.availableTrinkets.trinkets
                    : null;
                // With no gamemode or trinket set there is nothing to extend, so the picker
                // reloads unchanged.
                if (list == null)
                {
                    return;
                }
                foreach (var t in TrinketFactory.Build(false))
                {
                    // A trinket already in the list, such as one added on an earlier reload, is
                    // not added again.
                    if (!list.Contains(t))
                    {
                        list.Add(t);
                    }
                }
            }
            catch (Exception e)
            {
                Plugin.Log.LogError("Failed to add trinkets: " + e);
            }
        }
    }

    [HarmonyPatch(typeof(CL_AssetManager), "InitializeDatabases")]
    internal static class DatabasesPatch
    {
        private static void Postfix()
        {
            try
            {
                TrinketFactory.Build(true);
            }
            catch (Exception e)
            {
                Plugin.Log.LogWarning("Early build failed (will retry later): " + e.Message);
            }
        }
    }

    [HarmonyPatch(typeof(ENV_VendingMachine), "Start")]
    internal static class VendingStartPatch
    {
        private static void Postfix(ENV_VendingMachine __instance)
        {
            try { TrinketFactory.OnVendingStart(__instance); }
            catch (Exception e) { Plugin.Log.LogWarning("Vending harvest failed: " + e.Message); }
        }
    }
}
