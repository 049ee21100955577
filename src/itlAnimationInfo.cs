/*
 * Extends the animation state with the sprite set and sprite to draw, built either from a file
 * record or empty and then set up through Init. Update advances the frame through the library,
 * which returns the sprite set and writes the sprite id through a ref.
 */
namespace Implode
{
  public class itlAnimationInfo : elvevioAnimationInfo
  {
    public byte				    iSpriteSetId;
    public byte				    iSpriteId;

    static public itlAnimationInfo createInstance(FileIO pFile, elvevioAnimationLibrary pLibrary)
    {
      itlAnimationInfo			returnMe = new itlAnimationInfo();

      returnMe.m_bPlay = pFile.readBool();

      // Set and animation ids are stored as ints in this record but truncated to bytes; frame,
      // frame duration and total period are not read and stay 0.
      returnMe.m_iAnimationSetId = (byte)pFile.readInt();
      returnMe.m_iAnimationId = (byte)pFile.readInt();
      returnMe.m_playType = (elvevioAnimationInfo.ePlayType)pFile.readByte();

      returnMe.m_pAnimationLibrary = pLibrary;
      returnMe.iSpriteSetId = pLibrary.getSpriteSetId(returnMe.m_iAnimationSetId);

      return returnMe;
    }

    static public itlAnimationInfo createInstance(elvevioAnimationLibrary pLibrary)
    {
      itlAnimationInfo  returnMe = new itlAnimationInfo();
      returnMe.m_pAnimationLibrary = pLibrary;
      return returnMe;
    }

    public void Update()
    {
      // Advances by the app's fixed target frame time in milliseconds, not by measured elapsed
      // time.
      iSpriteSetId = (byte)m_pAnimationLibrary.updateFrame((uint)(MainApp.getInstance.TargetElapsedTime.Milliseconds), this, ref iSpriteId);
    }

    public void Init(byte animationSet, byte animationId, ePlayType playType)
    {
      m_bPlay = true;
      m_iAnimationFrame = 0;
      m_iAnimationFrameDuration = 0;
      m_iAnimationSetId = animationSet;
      m_iAnimationId = animationId;
      m_playType = playType;
      iSpriteSetId = m_pAnimationLibrary.getSpriteSetId(m_iAnimationSetId);

    }

    public byte getSpriteId()
    {
        return m_pAnimationLibrary.getSpriteId(m_iAnimationSetId, m_iAnimationId, m_iAnimationFrame, 0);
    }

    private itlAnimationInfo()
    {
      // 0xFF marks that no sprite set or sprite has been resolved yet.
      iSpriteId = 0xFF;
      iSpriteSetId = 0xFF;
    }
	}
}
