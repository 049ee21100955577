/*
 * Holds one material's physics and gameplay settings, filled by createInstance from a FileIO
 * stream read in a fixed order. The constructor is private, so instances only come from that
 * factory. After loading, every property except SoundId can be changed through a setter.
 * GroupIndex, CategoryBits and MaskBits keep the collision filter values exactly as read.
 */
using System.Linq;
using System.Diagnostics;
using Microsoft.Xna.Framework;


namespace Implode
{
    public class itlPhysicsMaterial
    {
        // Density
        private float m_fDensity;

        //Friction
        private float m_fFriction;

        //Restitution
        private float m_fRestitution;

        //Texture
        private int m_iTexture;

        private bool m_bIsSensor;

        private bool m_bisStickable;
        private bool m_bisDraggable;
        private int m_iSoundId;

        private short m_iGroupIndex; //group index to collide with object on the same group
        private ushort m_iCategoryBits; //object category
        private ushort m_iMaskBits; // which category can this fixture collide with.

        /// <summary>
        /// These setters store any value as given, with no range checks, so negative or zero
        /// density, friction and restitution are kept unchanged.
        /// </summary>
        public float Density
        {
            get
            {
                return m_fDensity;
            }
            set
            {
                m_fDensity = value;
            }
        }
        public float Friction
        {
            get
            {
                return m_fFriction;
            }
            set
            {
                m_fFriction = value;
            }
        }
        public float Restitution
        {
            get
            {
                return m_fRestitution;
            }
            set
            {
                m_fRestitution = value;
            }
        }
        public int Texture
        {
            get
            {
                return m_iTexture;
            }
            set
            {
                m_iTexture = value;
            }
        }

        public bool IsSensor
        {
            get
            {
                return m_bIsSensor;
            }
            set
            {
                m_bIsSensor = value;
            }
        }

        public bool IsStickable
        {
            get
            {
                return m_bisStickable;
            }
            set
            {
                m_bisStickable = value;
            }
        }

        public bool IsDraggable
        {
            get
            {
                return m_bisDraggable;
            }
            set
            {
                m_bisDraggable = value;
            }
        }

        /// <summary>
        /// SoundId has no setter, so its value can only come from createInstance.
        /// </summary>
        public int SoundId
        {
            get
            {
                return m_iSoundId;
            }
        }

        public short GroupIndex
        {
            get
            {
                return m_iGroupIndex;
            }
            set
            {
                m_iGroupIndex = value;
            }
        }

        public ushort CategoryBits
        {
            get
            {
                return m_iCategoryBits;
            }
            set
            {
                m_iCategoryBits = value;
            }
        }

        public ushort MaskBits
        {
            get
            {
                return m_iMaskBits;
            }
            set
            {
                m_iMaskBits = value;
            }
        }

        /// <summary>
        /// Private, so the only way to get an instance is createInstance, which fills every field
        /// from the stream.
        /// </summary>
        private itlPhysicsMaterial()
        {

        }

        // read from the file
        public static itlPhysicsMaterial createInstance(FileIO pFile)
        {
            itlPhysicsMaterial pMaterial = new itlPhysicsMaterial();
            Debug.Assert(pMaterial != null);
            if (pMaterial == null )
            {
                return null;
            }

            // The reads must stay in this order because each one consumes the next value in the
            // stream. The layout is density, friction and restitution as floats, then texture as a
            // short, the stickable and draggable bools, four shorts, and finally the sensor bool.
            // Swapping any two lines would misalign every value after them.
            pMaterial.m_fDensity = pFile.readFloat();
            pMaterial.m_fFriction = pFile.readFloat();
            pMaterial.m_fRestitution = pFile.readFloat();
            pMaterial.m_iTexture = pFile.readShort();
            pMaterial.m_bisStickable = pFile.readBool();
            pMaterial.m_bisDraggable = pFile.readBool();
            pMaterial.m_iSoundId = pFile.readShort();
            pMaterial.m_iGroupIndex = (short) pFile.readShort();
            // The unchecked ushort cast keeps the 16-bit pattern, so a stored -1 becomes 65535,
            // which sets all category bits; the mask on the next line works the same way.
            pMaterial.m_iCategoryBits = (ushort)  pFile.readShort();
            pMaterial.m_iMaskBits = (ushort) pFile.readShort();
            // The sensor flag is last in the record, even though its field is declared before the
            // others.
            pMaterial.m_bIsSensor = pFile.readBool();

            return pMaterial;
        }
    }
}
