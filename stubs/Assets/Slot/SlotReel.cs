// Stand-in for the slot-machine engine asset's reel (SlotReel), symbol (SlotSymbol) and scatter
// settings (Scatters) components.
using System.Collections.Generic;
using UnityEngine;

public class SlotReel : MonoBehaviour
{
    /// <summary>
    /// The visible symbols from the top row down, and the symbol index at each.
    /// </summary>
    public List<GameObject> symbols = new List<GameObject>();
    [HideInInspector]
    public int[] stops = new int[0];

    public void EndBrethMove()
    {
        foreach (GameObject symbol in symbols)
        {
            SlotSymbol slotSymbol = symbol.GetComponent<SlotSymbol>();
            if (slotSymbol && slotSymbol.breathmove)
            {
                slotSymbol.breathmove.EndMove();
            }
        }
    }
}

public class SlotSymbol : MonoBehaviour
{
    public BreathMove breathmove;
}

public class Scatters : MonoBehaviour
{
}
