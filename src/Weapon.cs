/*
 * Plays a weapon's firing sound at most once per frame, whichever Fire overload is called, and
 * records the source object. With m_3DSound set, the clip plays through the AudioSource fetched in
 * Awake; otherwise the shared SFX player gets an effect type. The frenzied overload swaps in the
 * last-bullet clip or the frenzied effect type. BulletCount returns zero here, and all the methods
 * are virtual so they can be overridden.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
	[SerializeField] protected Transform origin;

	[SerializeField] protected bool m_3DSound;
	[SerializeField] protected float m_BulletVolume;
	[SerializeField] protected AudioClip m_RegularBullet;
	[SerializeField] protected AudioClip m_LastBullet;
	[SerializeField] protected SFX.SFXTypes m_SfxType;
	[SerializeField] protected SFX.SFXTypes m_FrenziedSfxType;
	[SerializeField] private float m_MinimumDistance;
	[SerializeField] private float m_KickBackAmount;

	public float MinimumDistance
	{
		get
		{
			return m_MinimumDistance;
		}
	}

	public float KickBackAmount
	{
		get
		{
			return m_KickBackAmount;
		}
	}

	private GameObject m_Source;

	[SerializeField] private bool i;
	private bool m_PlayedAudioThisFrame;
	private AudioSource aud;
	
	private void Awake()
	{
		aud = GetComponent<AudioSource>();
	}

	/// <summary>
	/// LateUpdate runs after every Update, so clearing the flag here lets the first Fire of the
	/// next frame play sound again. Several shots fired within one frame still give only one sound.
	/// </summary>
	private void LateUpdate()
	{
		m_PlayedAudioThisFrame = false;
	}

	public virtual void Fire(Vector2 direction, GameObject source)
	{
		if (!m_PlayedAudioThisFrame)
		{
			m_PlayedAudioThisFrame = true;
			if (m_3DSound)
			{
				aud.PlayOneShot(m_RegularBullet);
			}
			else
			{
				SFX.instance.PlayEffect(m_SfxType);
			}
			
			m_Source = source;
			i = !i;
		}
	}

	public virtual void Fire(Vector2 direction, GameObject source, int index)
	{
		if (!m_PlayedAudioThisFrame)
		{
			m_PlayedAudioThisFrame = true;
			if (m_3DSound)
			{
				aud.PlayOneShot(m_RegularBullet);
			}
			else
			{
				SFX.instance.PlayEffect(m_SfxType);
			}

			m_Source = source;
			i = !i;
		}
	}

	public virtual void Fire(Vector2 direction, GameObject source, bool frenzied)
	{
		if (!m_PlayedAudioThisFrame)
		{
			m_PlayedAudioThisFrame = true;
			if (m_3DSound)
			{
				aud.PlayOneShot(frenzied ? m_LastBullet : m_RegularBullet);
			}
			else
			{
				if (frenzied)
				{
					SFX.instance.PlayEffect(m_FrenziedSfxType);
				}
				else
				{
					SFX.instance.PlayEffect(m_SfxType);
				}
			}
			
			m_Source = source;
			i = !i;
		}
	}

	public virtual int BulletCount()
	{
		return 0;
	}
}
