/*
 * Holds the list of MachoInputManager instances and a map from a player key to the PlayerID of the
 * input manager assigned to that player. Allcation adds or overwrites an entry, the lookup methods
 * read it back, and AllcationClear or Initialize empties it. Start calls Initialize, so
 * assignments made before Start runs are dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;

public class InputManagerContainer : MMPersistentSingleton<InputManagerContainer>
{
    public List<MachoInputManager> inputManagers = new List<MachoInputManager>();
    public Dictionary<string, string> InputAllocation = new Dictionary<string, string>();

    void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        InputAllocation = new Dictionary<string, string>();
    }

    void Update()
    {

    }

    public MachoInputManager GetInputManager(string id)
    {
        return inputManagers.Find((a) => a.PlayerID == id);
    }

    /// <summary>
    /// Returns null when the player has no entry and when the stored value is empty or "Multi";
    /// otherwise it returns the first manager whose PlayerID equals the stored value, or null if
    /// none matches.
    /// </summary>
    public MachoInputManager GetInputManagerAllcation(string id)
    {
        string alloc = "";
        if(InputAllocation.ContainsKey(id))
        {
            alloc = InputAllocation[id];
        }
        if(alloc == "") { return null; } 
        if(alloc == "Multi") { return null; } 

        return inputManagers.Find((a) => a.PlayerID == alloc);
    }

    public string GetInputManagerAllcationKey(string id)
    {
        string alloc = "";
        if (InputAllocation.ContainsKey(id))
        {
            alloc = InputAllocation[id];
        }
        return alloc;
    }

    public void Allcation(string player, string input)
    {
        if(!InputAllocation.ContainsKey(player))
        {
            InputAllocation.Add(player, input);
        }
        else
        {
            InputAllocation[player] = input;
        }
    }

    public void AllcationClear()
    {
        InputAllocation.Clear();
    }
}
