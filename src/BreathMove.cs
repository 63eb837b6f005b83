/*
 * Animates a transform's local position, scale and Euler rotation as sine waves around base
 * values, driven from Update through a swappable action that stays idle until StartMove is called.
 * Start records the base scale and rotation from the transform and, for each axis, picks the sine
 * function when that axis's speed is nonzero, or else a pass-through that leaves the axis
 * untouched. StartMove can wait startTime seconds before moving, and EndMove stops the motion and
 * restores scale and rotation.
 */
using UnityEngine;


public class BreathMove : MonoBehaviour {

    /// <summary>
    /// Delay in seconds before motion begins; zero makes StartMove switch straight to UpdateMove,
    /// so motion begins on the next frame.
    /// </summary>
    public float startTime;

    // 移動、サイズ、回転の移動範囲
    public Vector3 posMoveRadius;
    public Vector3 posMoveSpeed;
    public Vector3 sclMoveRadius;
    public Vector3 sclMoveSpeed;
    public Vector3 rotMoveRadius;
    public Vector3 rotMoveSpeed;

    /// <summary>
    /// Base position for the wave; unlike scale and rotation, Start does not read it from the
    /// transform, so it keeps the inspector value, and EndMove does not restore it.
    /// </summary>
    public Vector3 posDef;
    public Vector3 sclDef;
    public Vector3 rotDef;

    /// <summary>
    /// Phase in seconds fed to the sine; UpdateMove keeps it within about -π to π.
    /// </summary>
    private float curve;

    private float timer;


    private Vector3 tempVec;

    /// <summary>
    /// Current per-frame step: null when idle, UpdateTime while waiting out startTime, and
    /// UpdateMove while animating.
    /// </summary>
    private System.Action update;

    System.Func<float, float, float, float, float> updatePosX;
    System.Func<float, float, float, float, float> updatePosY;
    System.Func<float, float, float, float, float> updatePosZ;

    System.Func<float, float, float, float, float> updateSclX;
    System.Func<float, float, float, float, float> updateSclY;
    System.Func<float, float, float, float, float> updateSclZ;

    System.Func<float, float, float, float, float> updateRotX;
    System.Func<float, float, float, float, float> updateRotY;
    System.Func<float, float, float, float, float> updateRotZ;

    // Use this for initialization
    void Start ()
    {
        sclDef = transform.localScale;
        rotDef = transform.localEulerAngles;

        // With zero speed, sin(0) would pin the axis at its base value every frame; the
        // pass-through instead leaves the axis at whatever value it already has.
        if (posMoveSpeed.x != 0)
        { updatePosX = UpdateValue; }
        else
        { updatePosX = UpdateValueDummy; }

        if (posMoveSpeed.y != 0)
        { updatePosY = UpdateValue; }
        else
        { updatePosY = UpdateValueDummy; }

        if (posMoveSpeed.z != 0)
        { updatePosZ = UpdateValue; }
        else
        { updatePosZ = UpdateValueDummy; }



        if (sclMoveSpeed.x != 0)
        { updateSclX = UpdateValue; }
        else
        { updateSclX = UpdateValueDummy; }

        if (sclMoveSpeed.y != 0)
        { updateSclY = UpdateValue; }
        else
        { updateSclY = UpdateValueDummy; }

        if (sclMoveSpeed.z != 0)
        { updateSclZ = UpdateValue; }
        else
        { updateSclZ = UpdateValueDummy; }



        if (rotMoveSpeed.x != 0)
        { updateRotX = UpdateValue; }
        else
        { updateRotX = UpdateValueDummy; }

        if (rotMoveSpeed.y != 0)
        { updateRotY = UpdateValue; }
        else
        { updateRotY = UpdateValueDummy; }

        if (rotMoveSpeed.z != 0)
        { updateRotZ = UpdateValue; }
        else
        { updateRotZ = UpdateValueDummy; }
    }
	
	void Update ()
    {
        if (update != null)
        {
            update();
        }
    }


    private void UpdateTime()
    {
        timer += Time.deltaTime;

        // timer is never reset, so if StartMove is called again after an earlier delay has passed,
        // the first waiting frame switches to UpdateMove at once.
        if (timer >= startTime)
        {
            update = UpdateMove;
        }
    }


    public void StartMove()
    {
        if (startTime != 0)
        {
            update = UpdateTime;
        }
        else
        {
            update = UpdateMove;
        }
        
    }

    public void EndMove()
    {
        update = null;
        curve = 0f;
        transform.localScale = sclDef;
        transform.localEulerAngles = rotDef;
    }

    private void UpdateMove()
    {
        // Once curve reaches π it jumps back to -π, so the phase stays bounded however long the
        // motion runs.
        curve = curve >= Mathf.PI ? -Mathf.PI : curve + Time.deltaTime;


        tempVec = transform.localPosition;
        tempVec.x = updatePosX(tempVec.x, posDef.x, posMoveRadius.x, posMoveSpeed.x);
        tempVec.y = updatePosY(tempVec.y, posDef.y, posMoveRadius.y, posMoveSpeed.y);
        tempVec.z = updatePosZ(tempVec.z, posDef.z, posMoveRadius.z, posMoveSpeed.z);
        transform.localPosition = tempVec;

        tempVec = transform.localScale;
        tempVec.x = updateSclX(tempVec.x, sclDef.x, sclMoveRadius.x, sclMoveSpeed.x);
        tempVec.y = updateSclY(tempVec.y, sclDef.y, sclMoveRadius.y, sclMoveSpeed.y);
        tempVec.z = updateSclZ(tempVec.z, sclDef.z, sclMoveRadius.z, sclMoveSpeed.z);
        transform.localScale = tempVec;

        tempVec = transform.localEulerAngles;
        tempVec.x = updateRotX(tempVec.x, rotDef.x, rotMoveRadius.x, rotMoveSpeed.x);
        tempVec.y = updateRotY(tempVec.y, rotDef.y, rotMoveRadius.y, rotMoveSpeed.y);
        tempVec.z = updateRotZ(tempVec.z, rotDef.z, rotMoveRadius.z, rotMoveSpeed.z);
        transform.localEulerAngles = tempVec;
    }



    /// <summary>
    /// Example: with a base of 1, radius 0.2, speed 2 and curve π/4, sin(π/2) is 1, so the result
    /// is 1.2; the current value passed in is ignored.
    /// </summary>
    private float UpdateValue(float floatValue, float defValue, float radius, float speed)
    {
        var sinv = Mathf.Sin(curve * speed);
        return defValue + sinv * radius;
    }

    private float UpdateValueDummy(float floatValue, float defValue, float radius, float speed)
    {
        return floatValue;
    }

}
