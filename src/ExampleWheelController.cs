/*
 * The up and down arrows spin a rigidbody about its local X axis. The spin rate is then written to
 * a material property on a separate renderer, which can scale a motion effect to match the
 * rotation.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raised so the added torque is not cut off by the default angular speed cap.
        m_Rigidbody.maxAngularVelocity = 100;
    }

    private static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow)) {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        } else if (Input.GetKey(KeyCode.DownArrow)) {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
        }

        // Motion magnitude
        float val = -m_Rigidbody.angularVelocity.x / 100;

        if (motionVectorRenderer)
        {
            // Dividing by 100 and clamping limits the value to ±0.25. For example, an X angular
            // velocity of -40 gives 0.4, which is clamped to 0.25.
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(val, -0.25f, 0.25f));
        }
    }
}
