/*
 * Holds the playback state of one animation (set and animation ids, current frame, that frame's
 * duration, the summed duration of all frames and a play mode) and writes it to or reads it from a
 * FileIO stream. createInstance asks the animation library for the first frame's duration and for
 * every frame's duration to build the total period. Save and Load handle the fields in the same
 * order, and SaveSize reports how many bytes Save writes.
 */
namespace Implode
{
  public class elvevioAnimationInfo
  {
    public enum ePlayType
    {
      ANIMATION_KEY_PRESS_LOOP,
      ANIMATION_ALWAYS_LOOP,
      ANIMATION_ONCE_AND_STAY
    };

    public bool				  m_bPlay;
    public byte					m_iAnimationSetId;
    public byte					m_iAnimationId;
    public byte					m_iAnimationFrame;
    public int					m_iAnimationFrameDuration;
    public int					m_iTotalperiod;
    public ePlayType			m_playType;

    protected elvevioAnimationLibrary m_pAnimationLibrary;

    public static elvevioAnimationInfo createInstance(bool bPlay, ePlayType m_playType, byte iAnimationSetId, byte iAnimationId, elvevioAnimationLibrary AnimationLibrary)
    {
      elvevioAnimationInfo returnMe = new elvevioAnimationInfo(bPlay, m_playType, iAnimationSetId, iAnimationId);
      returnMe.m_pAnimationLibrary = AnimationLibrary;
      returnMe.m_iAnimationFrameDuration = AnimationLibrary.getFrameDuration(iAnimationSetId, iAnimationId, 0);

      byte totalframes = AnimationLibrary.getFrameCount(iAnimationSetId, iAnimationId);
      // The total period is the sum of every frame's duration; for example, frames of 100, 100 and
      // 200 give m_iTotalperiod 400.
      for (byte iFrameIndex = 0; iFrameIndex < totalframes; ++iFrameIndex)
      {
        returnMe.m_iTotalperiod += AnimationLibrary.getFrameDuration(iAnimationSetId, iAnimationId, iFrameIndex);
      }

      return returnMe;
    }

    /// <summary>
    /// Rewinds to frame 0 and reloads that frame's duration; play flag, play mode and total period
    /// are left as they are.
    /// </summary>
    public void Reset(elvevioAnimationLibrary AnimationLibrary)
    {
      m_iAnimationFrameDuration = AnimationLibrary.getFrameDuration(m_iAnimationSetId, m_iAnimationId, 0);
      m_iAnimationFrame = 0;
    }

    public void SaveSize(ref uint iSize)
    {
      // 13 is the size of what Save writes if the bool takes one byte and each int four: 1 + 3
      // bytes + 4 + 4 + 1.
      iSize += 13;
    }

    public void Save(FileIO pFile)
    {
      pFile.writeBool(m_bPlay);

      pFile.writeByte(m_iAnimationSetId);
      pFile.writeByte(m_iAnimationId);
      pFile.writeByte(m_iAnimationFrame);

      // writeInt takes a uint, so the signed durations are cast here and cast back in Load.
      pFile.writeInt((uint)m_iAnimationFrameDuration);
      pFile.writeInt((uint)m_iTotalperiod);

      pFile.writeByte((byte)m_playType);
    }

    /// <summary>
    /// Reads the fields in exactly the order Save writes them; the library reference is not part of
    /// the record and keeps its current value.
    /// </summary>
    public void Load(FileIO pFile)
    {
      m_bPlay = pFile.readBool();

      m_iAnimationSetId = pFile.readByte();
      m_iAnimationId = pFile.readByte();
      m_iAnimationFrame = pFile.readByte();

      m_iAnimationFrameDuration = (int)pFile.readInt();
      m_iTotalperiod = (int)pFile.readInt();

      m_playType = ((ePlayType)pFile.readByte());
    }

    protected elvevioAnimationInfo()
    {}

    protected elvevioAnimationInfo(bool bPlay, ePlayType playType, byte iAnimationSetId, byte iAnimationId)
    {
      m_bPlay = bPlay;
      m_iAnimationSetId = iAnimationSetId;
      m_iAnimationId = iAnimationId;
      m_iAnimationFrame = 0;
      m_iAnimationFrameDuration = 0;
      m_iTotalperiod = 0;
      m_playType = playType;
    }
  }
}
