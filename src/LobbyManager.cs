using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lobby: its machine list (a slot button per ConstantData.ReleaseStep entry) starts the chosen
/// slot; a machine above the player's level is locked.
/// </summary>
public class LobbyManager : MonoBehaviour
{
    /// <summary>
    /// The slot the lobby's list is centred on, counted from 1; Leveling sets it to a newly released
    /// machine.
    /// </summary>
    public static int centerSlotNum = 1;

    [SerializeField]
    private List<GameObject> slotButtonList;
    [SerializeField]
    private List<GameObject> lockList;
    [SerializeField]
    private GameObject centerFrame;

    void Start()
    {
        for (int i = 0; i < lockList.Count; i++)
        {
            lockList[i].SetActive(Leveling.instance.GetLevel() < ConstantData.ReleaseStep[i]);
        }

        // The list moves so that the centred machine sits in the middle, in the centre frame.
        Transform center = slotButtonList[centerSlotNum - 1].transform;
        transform.localPosition = -center.localPosition;
        centerFrame.transform.SetParent(center, false);
        centerFrame.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// 選んだスロットを開始する. A slot button sends its slot id here; slot_id indexes
    /// ConstantData.ReleaseNo, and the slot's scene is "Slot" + id. A locked machine does not open.
    /// </summary>
    public void SelectSlot(int id)
    {
        if (Leveling.instance.GetLevel() < ConstantData.ReleaseStep[id])
        {
            return;
        }
        MainManager.instance.slot_id = id;
        SceneManager2.instance.Load("Slot" + id);
    }
}
