using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ContentBuilder
{
    /// <summary>
    /// One level as the game reads it: the .phys file (itlPhysicsLevel.createInstance and Load)
    /// and its .game file (itlPhysicsLevel.LoadGameData). FileIO conventions: integers high byte
    /// first, floats little-endian.
    ///
    /// .phys: u32 hash of the .game entry, i32 last render index used by the file, f32 world width, height,
    ///   str8 name, u32 layout (unused), i16 settings index (gamephysics.dat), f32 gravity x, y,
    ///   u16 0 timers, u16 variables { u32 name, f32 value }, u16 0 statements, u16 sensors
    ///   (SENSOR), u16 materials (MATERIAL), u16 regions { f32 x, y, w, h, u32 name },
    ///   i32 music (-1 keeps the game's music), u8 1 layer: u8 0 (physics), u16 bodies (BODY of
    ///   itlPhysicsBody), u16 0 joints, u16 0 particle generators, u16 graphics { i32 0 (quad),
    ///   RENDER_QUAD }, then the render regions (itlManagerRenderRegion: u16 n { f32 centre x, y,
    ///   w, h }), u16 0 level textures, u16 0 level sounds.
    ///
    /// Every body here is one box fixture, and each body has one quad that draws it: frames are
    /// animated with the editor's wall animations (concrete NORM_WALL, steel IND_WALL; the end
    /// caps code reads them), the ground and the neighbour are filled with a colour.
    ///
    /// .game: i32 next actor id, i32 actor count, per bomb u8 1 (RT_BOMB), the actor (i32 id,
    ///   u8 active, u8 input, f32 alpha, u8 render order, u8 ignore raycast), RENDER_OBJECT and
    ///   dcAiBomb's record; then the camera: u8 0 (default follow), f32 x, y, offset x, y, zoom,
    ///   speed.
    /// </summary>
    public class LevelFile
    {
        public const byte BODY_STATIC = 0;
        public const byte BODY_DYNAMIC = 2;
        private const byte SHAPE_POLYGON = 1;
        private const int RENDER_TYPE_QUAD = 0;
        private const byte ACTOR_BOMB = 1;
        private const byte CAMERA_DEFAULT = 0;
        private const int MUSIC_GLOBAL = -1;
        private const byte PLAY_ALWAYS_LOOP = 1;

        public class Material
        {
            public float m_fDensity, m_fFriction, m_fRestitution;
            public bool m_bStickable;
            public ushort m_iCategoryBits = 0x0001;
            public ushort m_iMaskBits = 0xFFFF;
        }

        /// <summary>
        /// A sensor on a fixture: on contact (input) it runs an action with float parameters;
        /// the filter picks which contacts count.
        /// </summary>
        public class Sensor
        {
            public byte m_iFilter;
            public byte m_iInput;
            public byte m_iAction;
            public float[] m_actionParams = new float[0];
        }

        /// <summary>
        /// How a body's quad is drawn: a fill colour (r, g, b in 0-1), or, when m_iAnimation is
        /// not -1, that animation (AnimationConstants id) tinted by the colour.
        /// </summary>
        public class Look
        {
            public float m_fRed = 1.0f, m_fGreen = 1.0f, m_fBlue = 1.0f;
            public int m_iAnimation = -1;
            public bool m_bVisible = true;
        }

        private class Body
        {
            public byte m_iType;
            public Vector2 m_vCentre;
            public Vector2 m_vSize;
            public uint m_iName;
            public int m_iMaterial;
            public int m_iSensor = -1;
            public Look m_look;
        }

        public class Bomb
        {
            public int m_iType;
            public float m_fForce;
            public float m_fRadius = 2.0f;
            public int m_iCountdown;
            public int m_iDelay;
            public int m_iMainController, m_iExplosionController, m_iArrowController = -1;
            public int m_iMainAnimation, m_iExplosionAnimation, m_iArrowAnimation = 255;
        }

        private readonly string m_szName;
        private readonly float m_fWorldWidth, m_fWorldHeight;
        private static readonly Vector2 s_vGravity = new Vector2(0.0f, -10.0f);
        private readonly List<KeyValuePair<uint, float>> m_variables = new List<KeyValuePair<uint, float>>();
        private readonly List<Material> m_materials = new List<Material>();
        private readonly List<Sensor> m_sensors = new List<Sensor>();
        private readonly List<float[]> m_regions = new List<float[]>();
        private readonly List<uint> m_regionNames = new List<uint>();
        private readonly List<Body> m_bodies = new List<Body>();
        private readonly List<Bomb> m_bombs = new List<Bomb>();
        private readonly List<float[]> m_renderRegions = new List<float[]>();
        private Vector2 m_vCamera;
        private float m_fZoom = 1.0f;

        /// <param name="pszName">the entry name without extension, e.g. "project_1_01"</param>
        public LevelFile(string pszName, float fWorldWidth, float fWorldHeight)
        {
            m_szName = pszName;
            m_fWorldWidth = fWorldWidth;
            m_fWorldHeight = fWorldHeight;
        }

        public string getName()
        {
            return m_szName;
        }

        public void addVariable(string pszName, float fValue)
        {
            m_variables.Add(new KeyValuePair<uint, float>(ELVEVIO.elvevioHash.hashValue(pszName), fValue));
        }

        public int addMaterial(Material material)
        {
            m_materials.Add(material);
            return m_materials.Count - 1;
        }

        public int addSensor(Sensor sensor)
        {
            m_sensors.Add(sensor);
            return m_sensors.Count - 1;
        }

        /// <summary>
        /// A named region (itlPhysicsRegion) centred on (x, y).
        /// </summary>
        public void addRegion(string pszName, float fX, float fY, float fWidth, float fHeight)
        {
            m_regions.Add(new float[] { fX, fY, fWidth, fHeight });
            m_regionNames.Add(ELVEVIO.elvevioHash.hashValue(pszName));
        }

        /// <summary>
        /// A body with one box fixture of the given size centred on the body's origin.
        /// </summary>
        public void addBox(byte iType, float fX, float fY, float fWidth, float fHeight, int iMaterial, Look look, string pszName = null, int iSensor = -1)
        {
            Body body = new Body();
            body.m_iType = iType;
            body.m_vCentre = new Vector2(fX, fY);
            body.m_vSize = new Vector2(fWidth, fHeight);
            body.m_iName = pszName == null ? 0u : ELVEVIO.elvevioHash.hashValue(pszName);
            body.m_iMaterial = iMaterial;
            body.m_iSensor = iSensor;
            body.m_look = look;
            m_bodies.Add(body);
        }

        public void addBomb(Bomb bomb)
        {
            m_bombs.Add(bomb);
        }

        public void addRenderRegion(float fX, float fY, float fWidth, float fHeight)
        {
            m_renderRegions.Add(new float[] { fX, fY, fWidth, fHeight });
        }

        public void setCamera(float fX, float fY, float fZoom)
        {
            m_vCamera = new Vector2(fX, fY);
            m_fZoom = fZoom;
        }

        public byte[] buildPhys()
        {
            ContentFile pFile = ContentFile.createInstance();
            pFile.writeInt(ELVEVIO.elvevioHash.hashValue(m_szName + ".game"));
            // The level hands out render indices after this one to what it adds during play.
            pFile.writeSignedInt(m_bodies.Count - 1);
            pFile.writeFloat(m_fWorldWidth);
            pFile.writeFloat(m_fWorldHeight);
            pFile.writeString(m_szName);
            pFile.writeInt(0);
            pFile.writeSignedShort(0);
            pFile.writeFloat(s_vGravity.X);
            pFile.writeFloat(s_vGravity.Y);

            pFile.writeShort(0);
            pFile.writeShort((ushort)m_variables.Count);
            foreach (KeyValuePair<uint, float> variable in m_variables)
            {
                pFile.writeInt(variable.Key);
                pFile.writeFloat(variable.Value);
            }
            pFile.writeShort(0);

            pFile.writeShort((ushort)m_sensors.Count);
            foreach (Sensor sensor in m_sensors)
            {
                writeSensor(pFile, sensor);
            }

            pFile.writeShort((ushort)m_materials.Count);
            foreach (Material material in m_materials)
            {
                writeMaterial(pFile, material);
            }

            pFile.writeShort((ushort)m_regions.Count);
            for (int i = 0; i < m_regions.Count; ++i)
            {
                foreach (float f in m_regions[i])
                {
                    pFile.writeFloat(f);
                }
                pFile.writeInt(m_regionNames[i]);
            }

            pFile.writeSignedInt(MUSIC_GLOBAL);
            pFile.writeByte(1);
            pFile.writeByte(0);

            pFile.writeShort((ushort)m_bodies.Count);
            foreach (Body body in m_bodies)
            {
                writeBody(pFile, body);
            }
            pFile.writeShort(0);
            pFile.writeShort(0);

            pFile.writeShort((ushort)m_bodies.Count);
            for (int i = 0; i < m_bodies.Count; ++i)
            {
                pFile.writeSignedInt(RENDER_TYPE_QUAD);
                writeQuad(pFile, m_bodies[i], i);
            }

            pFile.writeShort((ushort)m_renderRegions.Count);
            foreach (float[] region in m_renderRegions)
            {
                foreach (float f in region)
                {
                    pFile.writeFloat(f);
                }
            }

            pFile.writeShort(0);
            pFile.writeShort(0);
            return pFile.getBytes();
        }

        /// <summary>
        /// SENSOR (itlPhysicsSensor.createInstance): u8 filter, u8 behaviour (0 none), u32 trigger
        /// and action body names (0), i32 timer, u16 0 behaviour parameters, u8 input, u8 action,
        /// u16 n f32 action parameters, u16 0 integer parameters.
        /// </summary>
        private static void writeSensor(ContentFile pFile, Sensor sensor)
        {
            pFile.writeByte(sensor.m_iFilter);
            pFile.writeByte(0);
            pFile.writeInt(0);
            pFile.writeInt(0);
            pFile.writeSignedInt(0);
            pFile.writeShort(0);
            pFile.writeByte(sensor.m_iInput);
            pFile.writeByte(sensor.m_iAction);
            pFile.writeShort((ushort)sensor.m_actionParams.Length);
            foreach (float f in sensor.m_actionParams)
            {
                pFile.writeFloat(f);
            }
            pFile.writeShort(0);
        }

        /// <summary>
        /// MATERIAL (itlPhysicsMaterial.createInstance): f32 density, friction, restitution,
        /// i16 texture (-1), u8 stickable, u8 draggable, i16 sound (-1), i16 group, u16 category,
        /// u16 mask, u8 sensor.
        /// </summary>
        private static void writeMaterial(ContentFile pFile, Material material)
        {
            pFile.writeFloat(material.m_fDensity);
            pFile.writeFloat(material.m_fFriction);
            pFile.writeFloat(material.m_fRestitution);
            pFile.writeSignedShort(-1);
            pFile.writeBool(material.m_bStickable);
            pFile.writeBool(false);
            pFile.writeSignedShort(-1);
            pFile.writeSignedShort(0);
            pFile.writeShort(material.m_iCategoryBits);
            pFile.writeShort(material.m_iMaskBits);
            pFile.writeBool(false);
        }

        /// <summary>
        /// BODY (itlPhysicsBody.createInstance) with one FIXTURE: a box whose corners follow
        /// PolygonShape.SetAsBox's order (-x,-y), (x,-y), (x,y), (-x,y), which the bomb and end
        /// cap code read as width [2]-[3] and height [2]-[1].
        /// </summary>
        private static void writeBody(ContentFile pFile, Body body)
        {
            pFile.writeByte(body.m_iType);
            pFile.writeFloat(body.m_vCentre.X);
            pFile.writeFloat(body.m_vCentre.Y);
            pFile.writeFloat(0.0f);
            pFile.writeInt(body.m_iName);
            pFile.writeBool(false);
            pFile.writeShort(1);

            pFile.writeByte((byte)body.m_iMaterial);
            if (body.m_iSensor >= 0)
            {
                pFile.writeByte(1);
                pFile.writeSignedShort((short)body.m_iSensor);
            }
            else
            {
                pFile.writeByte(0);
            }
            pFile.writeByte(0);
            pFile.writeByte(SHAPE_POLYGON);
            float hx = body.m_vSize.X / 2.0f;
            float hy = body.m_vSize.Y / 2.0f;
            pFile.writeByte(4);
            float[] corners = { -hx, -hy, hx, -hy, hx, hy, -hx, hy };
            foreach (float f in corners)
            {
                pFile.writeFloat(f);
            }
        }

        /// <summary>
        /// RENDER_QUAD (itlRenderQuad.createInstance): RENDER_OBJECT (u8 visible, u8 use body
        /// position (0: the fixture's centroid), u8 use body angle, f32 centre x, y, angle,
        /// i32 render index, u32 name, i16 body, i16 shape, f32 offset x, y), f32 u1, u2, v1, v2,
        /// u8 0 (two triangles), RENDER_MATERIAL (u8 colour filled, f32 r, g, b, a, i32 sprite set,
        /// i32 sprite, u8 animated [u8 play, i32 animation set, i32 animation, u8 play type]) and
        /// RENDER_MESH (u8 12, u8 6, six corners f32 x, y, u8 6, six f32 u, v) in the vertex order
        /// of itlRenderMesh.createInstance(width, height).
        /// </summary>
        private static void writeQuad(ContentFile pFile, Body body, int iBodyIndex)
        {
            Look look = body.m_look;
            pFile.writeBool(look.m_bVisible);
            pFile.writeBool(false);
            pFile.writeBool(true);
            pFile.writeFloat(body.m_vCentre.X);
            pFile.writeFloat(body.m_vCentre.Y);
            pFile.writeFloat(0.0f);
            pFile.writeSignedInt(iBodyIndex);
            pFile.writeInt(0);
            pFile.writeSignedShort((short)iBodyIndex);
            pFile.writeSignedShort(0);
            pFile.writeFloat(0.0f);
            pFile.writeFloat(0.0f);

            pFile.writeFloat(0.0f);
            pFile.writeFloat(1.0f);
            pFile.writeFloat(0.0f);
            pFile.writeFloat(1.0f);
            pFile.writeByte(0);

            bool bAnimated = look.m_iAnimation >= 0;
            pFile.writeBool(!bAnimated);
            pFile.writeFloat(look.m_fRed);
            pFile.writeFloat(look.m_fGreen);
            pFile.writeFloat(look.m_fBlue);
            pFile.writeFloat(1.0f);
            pFile.writeSignedInt(bAnimated ? 0 : 255);
            pFile.writeSignedInt(bAnimated ? 0 : 255);
            pFile.writeBool(bAnimated);
            if (bAnimated)
            {
                pFile.writeBool(true);
                pFile.writeSignedInt(look.m_iAnimation >> 8);
                pFile.writeSignedInt(look.m_iAnimation & 0xFF);
                pFile.writeByte(PLAY_ALWAYS_LOOP);
            }

            float hx = body.m_vSize.X / 2.0f;
            float hy = body.m_vSize.Y / 2.0f;
            float[] corners = { -hx, -hy, -hx, hy, hx, hy, -hx, -hy, hx, hy, hx, -hy };
            float[] uvs = { 0, 1, 0, 0, 1, 0, 0, 1, 1, 0, 1, 1 };
            pFile.writeByte(12);
            pFile.writeByte(6);
            foreach (float f in corners)
            {
                pFile.writeFloat(f);
            }
            pFile.writeByte(6);
            foreach (float f in uvs)
            {
                pFile.writeFloat(f);
            }
        }

        public byte[] buildGame()
        {
            ContentFile pFile = ContentFile.createInstance();
            pFile.writeSignedInt(m_bombs.Count);
            pFile.writeSignedInt(m_bombs.Count);
            for (int i = 0; i < m_bombs.Count; ++i)
            {
                writeBomb(pFile, m_bombs[i], i + 1);
            }

            pFile.writeByte(CAMERA_DEFAULT);
            pFile.writeFloat(m_vCamera.X);
            pFile.writeFloat(m_vCamera.Y);
            pFile.writeFloat(0.0f);
            pFile.writeFloat(0.0f);
            pFile.writeFloat(m_fZoom);
            pFile.writeFloat(4.0f);
            return pFile.getBytes();
        }

        /// <summary>
        /// A bomb in stock: not on a body, at (0, -40) below the screen like the bombs that
        /// dcAiBomb.createInstance makes. dcAiBomb.Load then reads f32 radius, i32 countdown (ms),
        /// i32 type, f32 force, i32 delay (ms), i32 main, explosion and arrow controllers
        /// (gamephysics.dat indices, -1 none), i32 main, explosion and arrow animations.
        /// </summary>
        private static void writeBomb(ContentFile pFile, Bomb bomb, int iId)
        {
            pFile.writeByte(ACTOR_BOMB);
            pFile.writeSignedInt(iId);
            pFile.writeBool(true);
            pFile.writeBool(true);
            pFile.writeFloat(1.0f);
            pFile.writeByte(0);
            pFile.writeBool(false);

            pFile.writeBool(true);
            pFile.writeBool(false);
            pFile.writeBool(false);
            pFile.writeFloat(0.0f);
            pFile.writeFloat(-40.0f);
            pFile.writeFloat(0.0f);
            pFile.writeSignedInt(0);
            pFile.writeInt(0);
            pFile.writeSignedShort(-1);
            pFile.writeSignedShort(-1);
            pFile.writeFloat(0.0f);
            pFile.writeFloat(0.0f);

            pFile.writeFloat(bomb.m_fRadius);
            pFile.writeSignedInt(bomb.m_iCountdown);
            pFile.writeSignedInt(bomb.m_iType);
            pFile.writeFloat(bomb.m_fForce);
            pFile.writeSignedInt(bomb.m_iDelay);
            pFile.writeSignedInt(bomb.m_iMainController);
            pFile.writeSignedInt(bomb.m_iExplosionController);
            pFile.writeSignedInt(bomb.m_iArrowController);
            pFile.writeSignedInt(bomb.m_iMainAnimation);
            pFile.writeSignedInt(bomb.m_iExplosionAnimation);
            pFile.writeSignedInt(bomb.m_iArrowAnimation);
        }
    }
}
