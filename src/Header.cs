using UnityEngine;

/// <summary>
/// The lobby's header bar. GetCoin shows the saved coins in its coin label; outside the lobby
/// there is no header and it does nothing.
/// </summary>
public class Header : MonoBehaviour
{
    private static Header instance;

    [SerializeField]
    private UILabel coinLabel;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GetCoin();
    }

    public static void GetCoin()
    {
        if (instance == null) return;
        instance.coinLabel.text = string.Format("{0:#,0}", SaveData.instance.data.credit);
    }
}
