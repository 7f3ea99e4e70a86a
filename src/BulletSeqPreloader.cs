/*
 * Parses one text asset per bullet sequence into lists of timed segments and serves them by enum
 * key. Start first fills the token-to-projectile lookup, then calls ReadFile for each sequence.
 * ReadFile strips whitespace, splits the text on '$' into segments, and splits each segment on '|'
 * into bullet entries followed by a delay. getBulletSequence only has data after Start has run,
 * and it hands out the stored list object itself, so changing it changes the cached sequence.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class BulletSeqPreloader : MonoBehaviour
{
    public struct BulletAndAngle
    {
        public Projectile.ProjTypes Bullet;
        public float Angle;//Relative Angle
    }

    /// <summary>
    /// A group of bullets, plus the Delay number that closes its text entry.
    /// </summary>
    public struct Segment {
        public float Delay;
        public List<BulletAndAngle> Bullets;
    }

    public enum BulletSeqs
    {
        FourWay,
        EightWay,
        Yellow,
        IntermittentYellow,
        MechHorseSwitch,
        MechHorseSpiral,
        RedAndYellow,
        Red,
        Unicorn,
        SixteenWay
    }

    Dictionary<BulletSeqs, List<Segment>> SegmentsDict = new Dictionary<BulletSeqs, List<Segment>>();
    /// <summary>
    /// Maps type tokens in sequence files to projectile types; a token not added in Start makes
    /// ReadFile throw KeyNotFoundException.
    /// </summary>
    Dictionary<string, Projectile.ProjTypes> projDict = new Dictionary<string, Projectile.ProjTypes>();

    [SerializeField]
    TextAsset m_FourWayFile;
    [SerializeField]
    TextAsset m_EightWayFile;
    [SerializeField]
    TextAsset m_YellowFile;
    [SerializeField]
    TextAsset m_IntermittentYellowFile;
    [SerializeField]
    TextAsset m_MechHorseSwitchFile;
    [SerializeField]
    TextAsset m_MechHorseSpiralFile;
    [SerializeField]
    TextAsset m_RedAndYellowFile;
    [SerializeField]
    TextAsset m_RedFile;
    [SerializeField]
    TextAsset m_UnicornFile;
    [SerializeField]
    TextAsset m_SixteenWayFile;

    string m_SeqFileString;

    string[] m_SeqListString;
    string[] m_SeqString;

    string[] m_BulletAndAngleString;

    void Start()
    {
        projDict.Add("Reg", Projectile.ProjTypes.selfPropReg);
        projDict.Add("RegA", Projectile.ProjTypes.selfAimReg);
        projDict.Add("Heat", Projectile.ProjTypes.selfPropHeat);
        projDict.Add("HeatA", Projectile.ProjTypes.selfAimHeat);

        ReadFile(BulletSeqs.FourWay, m_FourWayFile);
        ReadFile(BulletSeqs.EightWay, m_EightWayFile);
        ReadFile(BulletSeqs.Yellow, m_YellowFile);
        ReadFile(BulletSeqs.IntermittentYellow, m_IntermittentYellowFile);
        ReadFile(BulletSeqs.MechHorseSwitch, m_MechHorseSwitchFile);
        ReadFile(BulletSeqs.MechHorseSpiral, m_MechHorseSpiralFile);
        ReadFile(BulletSeqs.RedAndYellow, m_RedAndYellowFile);
        ReadFile(BulletSeqs.Red, m_RedFile);
        ReadFile(BulletSeqs.Unicorn, m_UnicornFile);
        ReadFile(BulletSeqs.SixteenWay, m_SixteenWayFile);
    }

    void ReadFile(BulletSeqs seq, TextAsset file)
    {
        List<Segment> SegmentList = new List<Segment>();

        m_SeqFileString = file.text;
        // Stripping spaces and line breaks lets a file be laid out over many lines, so tokens
        // cannot contain spaces.
        m_SeqFileString = m_SeqFileString.Replace(" ", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
        // Each '$' separates a segment; an empty piece, such as one after a trailing '$', makes
        // the delay parse throw.
        m_SeqListString = m_SeqFileString.Split('$');

        for (int i = 0; i < m_SeqListString.Length; i++)
        {
            Segment seqSegment = new Segment();
            seqSegment.Bullets = new List<BulletAndAngle>();
            m_SeqString = m_SeqListString[i].Split('|');
            print(m_SeqString[m_SeqString.Length - 1]);
            // The last '|' field is the delay, e.g. "Reg,0|Reg,90|0.5" gives Delay 0.5 and two
            // bullets; InvariantCulture keeps '.' as the decimal separator on any system locale.
            seqSegment.Delay = float.Parse(m_SeqString[m_SeqString.Length - 1], CultureInfo.InvariantCulture);

            // Stops one short of the end because the last field is the delay, not a bullet.
            for(int j = 0; j < m_SeqString.Length - 1; j++)
            {
                BulletAndAngle bulletAndAngle = new BulletAndAngle();
                m_BulletAndAngleString = m_SeqString[j].Split(',');
                // Field 0 is the type token and field 1 the angle, e.g. "RegA,45" becomes
                // selfAimReg at 45.
                bulletAndAngle.Bullet = projDict[m_BulletAndAngleString[0]];
                bulletAndAngle.Angle = float.Parse(m_BulletAndAngleString[1], CultureInfo.InvariantCulture);
                seqSegment.Bullets.Add(bulletAndAngle);
            }
            SegmentList.Add(seqSegment);
        }
        // Dictionary.Add throws if the same sequence is read twice.
        SegmentsDict.Add(seq, SegmentList);
    }
    /// <summary>
    /// Throws KeyNotFoundException if called before Start has loaded the sequence.
    /// </summary>
    public List<Segment> getBulletSequence(BulletSeqs sequence)
    {
        return SegmentsDict[sequence];
    }
}
