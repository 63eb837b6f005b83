/*
 * Coin shop window. OpenOrConnect opens it only after the purchase system reports initialization
 * complete; otherwise it shows an error window and starts initialization. Update turns the
 * reward-video button grey and unclickable once today's views reach the daily cap. Open writes a
 * level-scaled coin amount into each item and then opens the window.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopManager : MonoBehaviour {
    public List<ShopItem> itemList;
    public GameObject rewardButton;
    public UISprite rewardButtonSprite;
    public BoxCollider rewardButtonColider;
    public MessageWindow window;
    public MessageWindow errorwindow;

    public void OpenOrConnect() {
        if(JALNEDOR.Purchase.PurchaseManager.IsInitialized == JALNEDOR.Purchase.PurchaseManager.InitializeStatus.Complete) {
            Open();
        }
        else {
            errorwindow.Open();
            MainManager.instance.InitPurchase(null);
        }
    }
    
    private void Update()
    {
        // The cap comes from ServerDate and defaults to 5. When the view count reaches it, the
        // sprite switches to bt_3 and the collider is turned off.
        if (ServerDate.VideoAdDailyCount <= SaveData.VideoRewardCount)
        {
            rewardButtonSprite.spriteName = "bt_3";
            rewardButtonColider.enabled = false;
        }
        else
        {
            rewardButtonSprite.spriteName = "bt_2";
            rewardButtonColider.enabled = true;
        }
    }

    public void Open() {
        for(int i = 0; i < itemList.Count; i++) {
            // Base amounts follow list order, largest first. Items past index 5 keep 0.
            int coin = 0;
            switch(i) {
                case 0:
                    coin = 1100000;
                    break;
                case 1:
                    coin = 400000;
                    break;
                case 2:
                    coin = 155000;
                    break;
                case 3:
                    coin = 64000;
                    break;
                case 4:
                    coin = 29500;
                    break;
                case 5:
                    coin = 7000;
                    break;
            }

            // These are the same level bands as the bank's rates. Fractional rates truncate, so
            // 29500 at level 85 becomes 132750.
            int level = Leveling.instance.GetLevel();
            if(level >= 20 && level < 40) {
                coin = (int)(coin * 1.5f);
            }
            else if(level >= 40 && level < 60) {
                coin *= 2;
            }
            else if(level >= 60 && level < 80) {
                coin *= 3;
            }
            else if(level >= 80 && level < 100) {
                coin = (int)(coin * 4.5f);
            }
            else if(level >= 100 && level < 120) {
                coin *= 7;
            }
            else if(level >= 120 && level < 150) {
                coin *= 10;
            }
            else if(level >= 150) {
                coin *= 12;
            }

            itemList[i].coinLabel.text = string.Format("{0:#,0}", coin);
        }

        window.Open();
    }
}
