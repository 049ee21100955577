/*
 * Describes how a shape is drawn: as a flat colour, as a fixed sprite chosen by set and id, or as
 * an animated sprite driven by an itlAnimationInfo. It is built from ids, read from a FileIO
 * record, or copied from another material; Update advances any animation by one step and reports
 * whether the material is animated. A value of 0xFF in a sprite field means no sprite.
 */
using Microsoft.Xna.Framework;


namespace Implode
{
  public class itlRenderMaterial
  {
    public bool				    m_bAnimated;
    public itlAnimationInfo	m_pAnimationInfo;

    public byte				    m_iSpriteSet = 0xFF;
    public byte				    m_iSpriteId = 0xFF;

    public bool				    m_bColourFilled = true;
    /// <summary>
    /// RGBA channels from 0 to 255; the separate red, green and blue bytes are only set from them
    /// when loading from a file.
    /// </summary>
    public byte[]				  m_rColour = new byte[4];
    public byte				    m_fRed = 0xFF;
    public byte				    m_fGreen = 0xFF;
    public byte				    m_fBlue = 0xFF;

    private itlRenderMaterial()
    {
    }

    /// <summary>
    /// The copy gets its own animation restarted at frame 0 through Init, then takes the source's
    /// current sprite set and sprite, so it draws the same sprite until its first Update; the
    /// separate red, green and blue bytes are not copied and stay 0xFF.
    /// </summary>
    public itlRenderMaterial(itlRenderMaterial copy)
    {
      m_bColourFilled = copy.m_bColourFilled;
      for (int i = 0; i < 4; ++i)
      {
        m_rColour[i] = copy.m_rColour[i];
      }
      m_iSpriteSet = copy.m_iSpriteSet;
      m_iSpriteId = copy.m_iSpriteId;
      m_bAnimated = copy.m_bAnimated;
      m_pAnimationInfo = null;
      if (m_bAnimated == true)
      {
        m_pAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
        m_pAnimationInfo.Init(copy.m_pAnimationInfo.m_iAnimationSetId, copy.m_pAnimationInfo.m_iAnimationId, copy.m_pAnimationInfo.m_playType);
        m_pAnimationInfo.iSpriteSetId = copy.m_pAnimationInfo.iSpriteSetId;
        m_pAnimationInfo.iSpriteId = copy.m_pAnimationInfo.iSpriteId;
      }
      else
      {
        m_pAnimationInfo = null;
      }
    }

    ///<summary>Returns whether or not the current material is animated. If it is animated, this function will
    ///send the Update message to the animation info allowing it to move to the next animated frame.</summary>
    ///<return>C# bool</return>
    public bool Update()
    {
      if (m_bAnimated == true && m_pAnimationInfo != null)
      {
        m_pAnimationInfo.Update();
      }
    
      return m_bAnimated;
    }


    public static itlRenderMaterial createInstance(byte iSetId, byte iId, bool bAnimated)
    {
      itlRenderMaterial returnMe = new itlRenderMaterial();
      if(returnMe == null)
      {
        return null;
      }

      returnMe.m_bAnimated = bAnimated;
      returnMe.m_rColour[0] = 255;
      returnMe.m_rColour[1] = 255;
      returnMe.m_rColour[2] = 255;
      returnMe.m_rColour[3] = 255;

      if (bAnimated == false)
      {
        returnMe.m_iSpriteSet = iSetId;
        returnMe.m_iSpriteId = iId;

        // Either id being 0xFF means there is no sprite, so the colour fill is used; for example,
        // set 3 with id 0xFF gives a colour-filled material.
        if (iSetId == 0xFF || iId == 0xFF)
        {
          returnMe.m_bColourFilled = true;
        }
        else
        {
          returnMe.m_bColourFilled = false;
        }

      }
      else
      {
        returnMe.m_pAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
        returnMe.m_pAnimationInfo.Init(iSetId, iId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);
        // The sprite ids are resolved here so the material can be drawn before its first Update;
        // on this path m_iSpriteSet and m_iSpriteId stay 0xFF and the colour fill flag stays true.
        returnMe.m_pAnimationInfo.iSpriteId = returnMe.m_pAnimationInfo.getSpriteId();
        returnMe.m_pAnimationInfo.iSpriteSetId = EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSetId);
      }

      return returnMe;
    }

    public static itlRenderMaterial createInstance(FileIO pFile)
    {
      itlRenderMaterial   returnMe = new itlRenderMaterial();
      if (returnMe == null)
      {
        return null;
      }

      returnMe.m_bColourFilled = pFile.readBool();
      // Channels are stored as floats from 0 to 1 and scaled to bytes, and the cast truncates; for
      // example, 0.5 gives 127, not 128.
      returnMe.m_rColour[0] = (byte)(pFile.readFloat() * 255.0f);
      returnMe.m_rColour[1] = (byte)(pFile.readFloat() * 255.0f);
      returnMe.m_rColour[2] = (byte)(pFile.readFloat() * 255.0f);
      returnMe.m_rColour[3] = (byte)(pFile.readFloat() * 255.0f);
      returnMe.m_iSpriteSet = (byte)pFile.readInt();
      returnMe.m_iSpriteId = (byte)pFile.readInt();
      returnMe.m_bAnimated = pFile.readBool();
      returnMe.m_fRed = returnMe.m_rColour[0];
      returnMe.m_fGreen = returnMe.m_rColour[1];
      returnMe.m_fBlue = returnMe.m_rColour[2];

      // When the material is animated, its animation record follows right after these fields in
      // the same stream.
      if (returnMe.m_bAnimated == true)
      {
        returnMe.m_pAnimationInfo = itlAnimationInfo.createInstance(pFile, EngineManager.Instance.GetAnimationLibrary());
      }

      return returnMe;
    }

  }
}
