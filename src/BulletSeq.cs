/*
 * Stores Inspector-editable bullet volleys: each segment lists projectile types with angles plus a
 * delay. No behaviour is defined here.
 */
using UnityEngine;



[System.Serializable]
public class BulletSeq : MonoBehaviour
{
    [System.Serializable]
    public struct BulletAndAngle
    {
        [SerializeField] public Projectile.ProjTypes Bullet;
        [SerializeField] public float Angle;
    }
    [System.Serializable]
    public struct SequenceSegment
    {
        [SerializeField] public BulletAndAngle[] Bullets;
        [SerializeField] public float Delay;
    }

    public SequenceSegment[] m_SeqSeg;


}
