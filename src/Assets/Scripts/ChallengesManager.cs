/*
 * Keeps named integer counters in a static dictionary and unlocks items by name, saving a copy of
 * the unlocked list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengesManager : MonoBehaviour
{
	public static Dictionary<string, int> States = new Dictionary<string, int>();

	public static void AddState(string _State, int _Value)
	{
		// A missing counter starts at 0 before the value is added; SetState simply overwrites or
		// adds.
		if (!States.ContainsKey(_State))
		{
			States.Add(_State, 0);
		}
		States[_State] += _Value;
	}

	public static void SetState(string _State, int _Value)
	{
		States[_State] = _Value;
	}

	public void DoUnlock(string _ItemName)
	{
		int ItemID = ItemList.ItemNameToID(_ItemName);
		if (ItemID >= 0 && !ItemList.UnlockedItems.Contains(ItemID))
		{
			ItemList.UnlockedItems.Add(ItemID);
			ItemList.Save_UnlockedItems(new List<int>(ItemList.UnlockedItems));
			print("Unlocked: " + _ItemName);
		}
	}
}
