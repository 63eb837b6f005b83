/*
 * Draws touch effects in the Lobby only. A single-finger touch start moves the tap marker there,
 * replays its scale tween and restarts the burst particle. While the finger stays down, the trail
 * particle follows it, and lifting the finger stops it. With no touch, the effect root stays
 * active only while the burst or a listed particle is still playing.
 */
using UnityEngine;
using System.Collections.Generic;
public class TouchParticle : MonoBehaviour
{
    private const int ParticleMax = 1;

    public Camera touchCamera;

    public GameObject activeFalse;
    public GameObject move;

    public UISprite sprite;
    public TweenScale tweenScale;

    public ParticleSystem particle;
    public ParticleSystem particleBase;

    /// <summary>
    /// Holds particleBase, which Start adds.
    /// </summary>
    List<ParticleSystem> particleList = new List<ParticleSystem>();

    Vector3 touchPos;
    bool touchFlag;
    bool touchDownFlag;
    bool touchUpFlag;

    float timer = 0;
    int index = 0;

    void Start ()
    {
        particleList.Clear();

        particleBase.gameObject.SetActive(true);
        particleList.Add(particleBase);
        particleBase.name = "Particle_0";
    }

    Touch touch;
    bool particleflag = false;
    void Update ()
    {
        // Every other scene skips all touch handling.
        if (Application.loadedLevelName != "Lobby")
        {
            return;
        }
        touchFlag = false;
        touchDownFlag = false;
        touchUpFlag = false;

        if( Input.touchCount > 0 )
        {
            touch = Input.GetTouch(0);

            touchFlag = true;
            touchPos = touch.position;

            // Down and up events count only with exactly one finger, while tracking uses the first
            // touch for any count.
            if( Input.touchCount == 1 && touch.phase == TouchPhase.Began )
                touchDownFlag = true;
            else if( Input.touchCount == 1 && touch.phase == TouchPhase.Ended )
            {
                touchUpFlag = true;
                particleflag = false;
                particleBase.Stop();
            }
        }

        if (touchFlag || touchDownFlag)
        {
            touchPos = touchCamera.ScreenToWorldPoint(touchPos);
        } else
        {
            // With no touch, this checks whether any effect still plays before hiding the root.
            bool isPlaying = particle.isPlaying;

            for (int i = 0, count = particleList.Count; i < count; i++)
            {
                if (particleList[i] == null) continue;

                if (particleList[i].isPlaying)
                {
                    isPlaying = true;
                    break;
                }
            }

            activeFalse.SetActive(isPlaying);
        }

        if( touchDownFlag )
        {
            move.transform.position = touchPos;

            activeFalse.SetActive(true);
            sprite.alpha = 0.75f;
            tweenScale.ResetToBeginning();
            tweenScale.PlayForward();

            particle.Clear();
            particle.Play();
        }

        if (touchFlag && !touchUpFlag)
        {
            particleBase.transform.position = touchPos;

            // particleflag keeps Play from restarting the trail every frame during one touch.
            if (!particleflag)
            {
                particleBase.Play();
                particleflag = true;
            }
        }

    }

    /// <summary>
    /// Hides the tap marker, which a new touch sets back to 0.75 alpha.
    /// </summary>
    public void EndTween()
    {
        sprite.alpha = 0f;
    }
}
