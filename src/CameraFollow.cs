/*
 * Moves a camera rig toward a point between an anchor and an aim point, only once that point
 * leaves a dead zone, and clamps the rig to level limits. A child camera is then offset by a
 * Perlin-noise shake and snapped to a 1/16 unit grid. Shake strength fades linearly over its
 * duration and is scaled by a saved preference read in Start. Other scripts reach the single
 * instance to shake, retarget, resize or re-bound the camera.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static CameraFollow instance;

    [SerializeField]
    private GameObject m_Anchor;
    [SerializeField]
    private GameObject m_AimPoint;

    Vector3 m_ActualTarget;

    /// <summary>
    /// 0 follows the anchor alone and 1 the aim point. For example, 0.25 puts the target a quarter
    /// of the way from the anchor to the aim point.
    /// </summary>
    [SerializeField]
    private float m_FollowAimRatio;

    [SerializeField]
    private GameObject m_LoadingScreen;
    Animator m_LoadScreenAnim;

    /// <summary>
    /// Half-widths of the dead zone. The rig moves on an axis only when the target is farther than
    /// this from it on that axis.
    /// </summary>
    public float horizontalBound;
    public float verticleBound;

    Vector2 lookOffset;

    [SerializeField]
    private float minX;
    [SerializeField]
    private float maxX;
    [SerializeField]
    private float minY;
    [SerializeField]
    private float maxY;

    [SerializeField]
    private float overwriteMinX;
    [SerializeField]
    private float overwriteMaxX;
    [SerializeField]
    private float overwriteMinY;
    [SerializeField]
    private float overwriteMaxY;

    [SerializeField]
    private bool overwriteConstrainX;
    [SerializeField]
    private bool overwriteConstrainY;

    /// <summary>
    /// Lerp factor per frame. A value of 1 jumps straight to the dead-zone edge, and smaller values
    /// close the gap gradually.
    /// </summary>
    [Range(0f, 1f)]
    public float cameraSpeed;

    public float shakeSpeed;
    public float shakeIntensity;
    public float shakeDampening;
    public GameObject cam;

    public Camera cameraComponent;

    /// <summary>
    /// Together these describe the current shake. A new two-argument Shake must match or beat
    /// shakeScale to replace it.
    /// </summary>
    float shakeStart;
    float shakeDuration;
    float shakeScale;

    float preferenceScale;
    public float PreferenceScale { get { return preferenceScale; } }

    /// <summary>
    /// The inspector speed, restored by the two-argument Shake after a custom-speed shake.
    /// </summary>
    float shakeSpeedRegular;
    private Vector3 m_TempVector;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        shakeSpeedRegular = shakeSpeed;
        m_LoadScreenAnim = m_LoadingScreen.GetComponent<Animator>();

        // An unset or unmatched preference falls through to the weakest scale, 0.2.
        if (PlayerPrefs.GetString("ShakeIntensity") == "Oatmeal!?") {
            preferenceScale = 3f;
        } else if (PlayerPrefs.GetString("ShakeIntensity") == "Full") {
            preferenceScale = 1f;
        } else if (PlayerPrefs.GetString("ShakeIntensity") == "Reduced") {
            preferenceScale = 0.6f;
        } else {
            preferenceScale = 0.2f;
        }
    }

    void Update()
    {
    }

    void LateUpdate()
    {
        // Move towards average position, center the camera in the scene

        m_ActualTarget = m_Anchor.transform.position + (m_AimPoint.transform.position - m_Anchor.transform.position) *  m_FollowAimRatio;

        //Horizotal Movement
        if (transform.position.x - m_ActualTarget.x < -horizontalBound)
        {
            // Moves toward the dead-zone edge, not the target itself. For example, with a bound of
            // 2, the rig at x 0 and the target at x 5, the difference is -5, so the rig heads for
            // x 3.
            transform.position = Vector3.Lerp(transform.position, new Vector3(m_ActualTarget.x - horizontalBound, transform.position.y, transform.position.z), cameraSpeed);
        }
        if (transform.position.x - m_ActualTarget.x > horizontalBound)
        {
            transform.position = Vector3.Lerp(transform.position, new Vector3(m_ActualTarget.x + horizontalBound, transform.position.y, transform.position.z), cameraSpeed);
        }

        // Verticle Movement
        if (transform.position.y - m_ActualTarget.y < -verticleBound)
        {
            transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, m_ActualTarget.y - verticleBound, transform.position.z), cameraSpeed);
        }
        if (transform.position.y - m_ActualTarget.y > verticleBound)
        {
            transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, m_ActualTarget.y + verticleBound, transform.position.z), cameraSpeed);
        }

        // Clamping runs after following, so the level limits always win; on an axis whose
        // overwrite flag is set, the overwrite limits stand in for them. The z value is forced to
        // -10.
        transform.position = new Vector3(overwriteConstrainX ? Mathf.Clamp(transform.position.x, overwriteMinX, overwriteMaxX) : Mathf.Clamp(transform.position.x, minX, maxX), transform.position.y, -10);

        transform.position = new Vector3(transform.position.x, overwriteConstrainY ? Mathf.Clamp(transform.position.y, overwriteMinY, overwriteMaxY) : Mathf.Clamp(transform.position.y, minY, maxY), -10);

        // Screenshake on top (cam is the child)
        cam.transform.position = new Vector3(transform.position.x + ((Mathf.PerlinNoise(Time.time * shakeSpeed, 0f) * 2f) - 1f) * shakeIntensity * 0.5f * preferenceScale, transform.position.y + ((Mathf.PerlinNoise(0f, Time.time * shakeSpeed) * 2f) - 1f) * shakeIntensity * 0.5f * preferenceScale, -10);

        // Adjust shake intensity
        shakeIntensity = Mathf.InverseLerp(shakeStart + shakeDuration, shakeStart, Time.time) * shakeScale;

        // Eventually turn it off
        if (Time.time > shakeStart + shakeDuration)
        {
            // The intensity computed above falls from shakeScale at shakeStart to 0 at the end;
            // for example, scale 2 over 1 s gives 1 halfway through. Once the shake ends, the
            // scale is zeroed so any later shake can replace it. The offset applied above uses the
            // previous frame's intensity.
            shakeScale = 0f;
        }

        // Pixel Perfect coords
        float x = Mathf.Round(cam.transform.position.x * 16) / 16.0f;
        float y = Mathf.Round(cam.transform.position.y * 16) / 16.0f;

        // Snaps to a 1/16 unit grid. For example, 3.03 becomes round(48.48) / 16 = 3.0.
        cam.transform.position = new Vector3(x, y, cam.transform.position.z);
    }

    /// <summary>
    /// Only a shake at least as strong as the current one takes over, and it also resets the speed
    /// to the regular value.
    /// </summary>
    public void Shake(float duration, float scale)
    {
        //If the new shake is stronger, overwrite the old one
        if (scale >= shakeScale)
        {
            shakeSpeed = shakeSpeedRegular;
            shakeStart = Time.time;
            shakeScale = scale;
            shakeDuration = duration;
        }
    }

    /// <summary>
    /// Always replaces the current shake regardless of strength. It keeps the given speed until a
    /// two-argument Shake restores it.
    /// </summary>
    public void Shake(float duration, float scale, float speed)
    {
        shakeSpeed = speed;
        shakeStart = Time.time;
        shakeScale = scale;
        shakeDuration = duration;
    }

    public void ChangeCameraSize(float size)
    {
        cameraComponent.orthographicSize = size;
    }

    public void ChangeTarget(GameObject newTarget)
    {
        m_Anchor = newTarget;
    }

    /// <summary>
    /// The new limits are not smoothed, so the next LateUpdate snaps the rig inside them.
    /// </summary>
    public void ConstrainCam(float xMin, float xMax, float yMin, float yMax)
    {
        overwriteConstrainX = false;
        overwriteConstrainY = false;
        minX = xMin;
        maxX = xMax;
        minY = yMin;
        maxY = yMax;
    }

    public void OverwriteConstrainCam(float xMin, float xMax, float yMin, float yMax, bool x, bool y)
    {
        overwriteConstrainX = x;
        overwriteConstrainY = y;
        overwriteMinX = xMin;
        overwriteMaxX = xMax;
        overwriteMinY = yMin;
        overwriteMaxY = yMax;
    }

    public void ShowLoadingScreen()
    {
        m_LoadScreenAnim.SetTrigger("Loading");
    }

    public void FadeLoadingScreen()
    {
        m_LoadScreenAnim.SetTrigger("Fade");
    }
}
