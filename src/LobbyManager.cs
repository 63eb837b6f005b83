using UnityEngine;

/// <summary>
/// The lobby: its slot buttons start the chosen slot.
/// </summary>
public class LobbyManager : MonoBehaviour
{
    /// <summary>
    /// The slot the lobby's list is centred on; Leveling sets it to a newly released machine.
    /// </summary>
    public static int centerSlotNum;

    /// <summary>
    /// 選んだスロットを開始する. A slot button sends its slot id here; slot_id indexes
    /// ConstantData.ReleaseNo, and the slot's scene is "Slot" + id.
    /// </summary>
    public void SelectSlot(int id)
    {
        MainManager.instance.slot_id = id;
        SceneManager2.instance.Load("Slot" + id);
    }
}
