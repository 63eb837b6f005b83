/*
 * Runs a bonus round in three phases, driven by Update. StartBonusGame plays the intro Animator
 * and stores the bet and the end callback. When the animation finishes, the bonus game is
 * initialized with the bet. When the bonus game reports Mode.End, it is hidden, and on the
 * following frame the callback runs once and polling stops.
 */
using System;
using UnityEngine;

public class BonusGameController : MonoBehaviour {
    [SerializeField]
    private Animator bonusGameEffect;
    [SerializeField]
    private BonusGameBase bonusGame;

    public enum PlayMode {
        Animation,
        Game,
        End
    }

    [HideInInspector]
    public PlayMode mode = PlayMode.Animation;

    private bool bonusGameFlag;
    private bool bonusGameEndFlag;

    private int bet;
    public Action bonusGameEndAction;

    public void StartBonusGame(int bet, Action endaction) {
        gameObject.SetActive(true);
        MainManager.instance.PlaySound(MainManager.SoundType.SE_bonus_ef);

        bonusGameEffect.gameObject.SetActive(true);
        mode = PlayMode.Animation;
        bonusGameFlag = true;
        this.bet = bet;
        bonusGameEndAction = endaction;
    }

    private void Update() {
        if(bonusGameFlag) {
            switch(mode) {
                case PlayMode.Animation:
                    // A normalizedTime of 1 or more means the first pass of layer 0's current
                    // state has finished.
                    if(bonusGameEffect.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f) {
                        bonusGameEffect.gameObject.SetActive(false);
                        mode = PlayMode.Game;
                        bonusGame.Init(bet);
                    }
                    break;
                case PlayMode.Game:
                    if(bonusGame.mode == BonusGameBase.Mode.End) {
                        mode = PlayMode.End;
                        bonusGame.gameObject.SetActive(false);
                    }
                    break;
                case PlayMode.End:
                    // Clearing the flag right after the call means the callback runs only once per
                    // StartBonusGame.
                    bonusGameEndAction();
                    bonusGameFlag = false;
                    break;
            }
        }
    }
}
