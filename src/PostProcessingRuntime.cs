/*
 * Builds one material from the shader named by m_ShaderName when awoken. Its setters write the
 * _Red, _Aberration and _Bloom floats of that material, and the factory is disposed when the
 * object is destroyed.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

// Drives the post-processing effect's material: red, aberration and bloom.
public class PostProcessingRuntime : MonoBehaviour
{
    public static PostProcessingRuntime instance;

    [SerializeField] string m_ShaderName;

    MaterialFactory m_MaterialFactory;
    Material m_Material;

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
        // This still runs on a duplicate being destroyed, since Destroy takes effect later. That
        // duplicate's OnDestroy then disposes its own factory.
        m_MaterialFactory = new MaterialFactory();
        m_Material = m_MaterialFactory.Get(m_ShaderName);
    }

    public void SetRed(float amount)
    {
        m_Material.SetFloat("_Red", amount);
    }

    public void SetAberration(float amount)
    {
        m_Material.SetFloat("_Aberration", amount);
    }

    public void SetBloom(float amount)
    {
        m_Material.SetFloat("_Bloom", amount);
    }

    void OnDestroy()
    {
        m_MaterialFactory.Dispose();
    }
}
