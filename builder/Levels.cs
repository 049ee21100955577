using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Implode;

namespace ContentBuilder
{
    /// <summary>
    /// Builds the official levels and the editor templates from data/levels.txt (see there) into
    /// the archive, and returns the .phys names for gamephysics.dat's level list.
    /// </summary>
    public static class Levels
    {
        private const int ZONE_COUNT = 15;
        private const int PROJECT_COUNT = 10;

        private const float WORLD_WIDTH = 128.0f;
        private const float WORLD_HEIGHT = 96.0f;
        private const float GROUND_TOP = 0.0f;

        /// <summary>
        /// What the camera shows at zoom 1 (MainApp.getScreenWidth, getScreenHeight).
        /// </summary>
        private const float VIEW_WIDTH = 48.0f;
        private const float VIEW_HEIGHT = 28.8f;
        private const float MIN_ZOOM = 0.6f;
        private const float CAMERA_TOP_MARGIN = 4.0f;
        private const float CAMERA_SIDE_MARGIN = 4.0f;

        private const float COLUMN_WIDTH = 2.0f;
        private const float MIN_COLUMN_HEIGHT = 6.0f;
        private const float BEAM_HEIGHT = 2.0f;
        private const float BAY_WIDTH = 6.0f;

        /// <summary>
        /// The height of material a normal bomb on a column cuts away (dcAiStateDetonate: the
        /// bomb's 3 units trimmed to 2.5).
        /// </summary>
        private const float CUT_HEIGHT = 2.5f;
        private const float PASS_MARGIN = 1.0f;
        // dcCommon: height bonus per unit, DIFFICULTY_BONUS_EXPERT
        private const float HEIGHT_BONUS = 150.0f;
        private const float EXPERT_BONUS = 2500.0f;

        /// <summary>
        /// The neighbour stands NEIGHBOUR_GAP right of the building and rises NEIGHBOUR_RISE
        /// above its roof: a beam thrown sideways hits it.
        /// </summary>
        private const float NEIGHBOUR_GAP = 3.0f;
        private const float NEIGHBOUR_WIDTH = 6.0f;
        private const float NEIGHBOUR_RISE = 2.0f;
        private const float BLOCKER_WIDTH = 1.0f;

        private const float GRID_HEIGHT = 24.0f;
        private static readonly float[] s_gridWidths = { 32.0f, 40.0f, 48.0f };

        /// <summary>
        /// Materials in level order: the editor makes its frames with material 0 (concrete) and
        /// 1 (steel) (dcLeFrame.eMaterial). Terrain has no density, so the height check skips it.
        /// </summary>
        private const int MATERIAL_CONCRETE = 0;
        private const int MATERIAL_STEEL = 1;
        private const int MATERIAL_GROUND = 2;
        private const int MATERIAL_BLOCKER = 3;

        // itlPhysicsSensor: filter TRIGGER_ON_ALL, input INPUT_ENTER, action ACTION_CUSTOM_ACTION
        // with parameter 1, which syveTiaManager.CustomAction takes as "touched a building".
        private const byte SENSOR_TRIGGER_ON_ALL = 3;
        private const byte SENSOR_INPUT_ENTER = 1;
        private const byte SENSOR_ACTION_CUSTOM = 47;
        private const float CUSTOM_ACTION_HIT_BUILDING = 1.0f;

        // dcAiBomb.eBombType
        private const int BOMB_TYPE_NONE = -1;
        private const int BOMB_TYPE_NORMAL = 0;
        private const float BOMB_FORCE_NORMAL = 50.0f;

        /// <summary>
        /// How far past its own 2 x 3 the blast pushes: not at all, so a bomb throws the pieces
        /// of its column and at most the beam it sits under, and a storey left standing on one
        /// column keeps its beam.
        /// </summary>
        private const float BOMB_RADIUS = 0.0f;

        private class Zone
        {
            public int m_iStoreys;
            public int m_iBays;
            public HashSet<int> m_neighbours = new HashSet<int>();
        }

        public static List<string> addAll(PakWriter pak)
        {
            List<string> levels = new List<string>();
            Dictionary<int, Zone> zones = new Dictionary<int, Zone>();
            List<KeyValuePair<string, int[]>> templates = new List<KeyValuePair<string, int[]>>();
            read(zones, templates);

            for (int iZone = 1; iZone <= ZONE_COUNT; ++iZone)
            {
                if (!zones.ContainsKey(iZone))
                {
                    throw new InvalidDataException("levels.txt has no line for zone " + iZone);
                }
                for (int iProject = 1; iProject <= PROJECT_COUNT; ++iProject)
                {
                    string name = string.Format(CultureInfo.InvariantCulture, "project_{0}_{1:00}", iZone, iProject);
                    add(pak, levels, buildProject(name, zones[iZone], iProject));
                }
            }

            foreach (KeyValuePair<string, int[]> template in templates)
            {
                foreach (int iSize in template.Value)
                {
                    add(pak, levels, buildTemplate("template_" + template.Key + "_" + iSize, iSize));
                }
            }
            return levels;
        }

        private static void add(PakWriter pak, List<string> levels, LevelFile level)
        {
            pak.add(level.getName() + ".phys", level.buildPhys());
            pak.add(level.getName() + ".game", level.buildGame());
            levels.Add(level.getName() + ".phys");
        }

        private static void read(Dictionary<int, Zone> zones, List<KeyValuePair<string, int[]>> templates)
        {
            foreach (KeyValuePair<string, string> pair in DataFiles.readPairs("levels.txt"))
            {
                string[] key = pair.Key.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string[] values = pair.Value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (key.Length == 2 && key[0] == "zone")
                {
                    Zone zone = new Zone();
                    zone.m_iStoreys = int.Parse(values[0], CultureInfo.InvariantCulture);
                    zone.m_iBays = int.Parse(values[1], CultureInfo.InvariantCulture);
                    for (int i = 2; i < values.Length; ++i)
                    {
                        if (values[i] != "-")
                        {
                            zone.m_neighbours.Add(int.Parse(values[i], CultureInfo.InvariantCulture));
                        }
                    }
                    zones.Add(int.Parse(key[1], CultureInfo.InvariantCulture), zone);
                }
                else if (key.Length == 2 && key[0] == "template")
                {
                    int[] sizes = new int[values.Length];
                    for (int i = 0; i < values.Length; ++i)
                    {
                        sizes[i] = int.Parse(values[i], CultureInfo.InvariantCulture);
                    }
                    templates.Add(new KeyValuePair<string, int[]>(key[1], sizes));
                }
                else
                {
                    throw new InvalidDataException("levels.txt: unknown line " + pair.Key);
                }
            }
        }

        /// <summary>
        /// A level with the four materials and the ground; official levels and templates share it.
        /// </summary>
        private static LevelFile createLevel(string pszName)
        {
            LevelFile level = new LevelFile(pszName, WORLD_WIDTH, WORLD_HEIGHT);

            LevelFile.Material concrete = new LevelFile.Material();
            concrete.m_fDensity = 1.0f;
            concrete.m_fFriction = 0.6f;
            concrete.m_bStickable = true;
            level.addMaterial(concrete);

            LevelFile.Material steel = new LevelFile.Material();
            steel.m_fDensity = 2.0f;
            steel.m_fFriction = 0.6f;
            level.addMaterial(steel);

            LevelFile.Material ground = new LevelFile.Material();
            ground.m_fFriction = 0.8f;
            level.addMaterial(ground);

            // The blocker collides with nothing until the casual difficulty sets its filter.
            LevelFile.Material blocker = new LevelFile.Material();
            blocker.m_fFriction = 0.8f;
            blocker.m_iCategoryBits = 0;
            blocker.m_iMaskBits = 0;
            level.addMaterial(blocker);

            float fGroundDepth = WORLD_HEIGHT / 2.0f + GROUND_TOP;
            LevelFile.Look earth = new LevelFile.Look();
            earth.m_fRed = 0.55f;
            earth.m_fGreen = 0.47f;
            earth.m_fBlue = 0.36f;
            level.addBox(LevelFile.BODY_STATIC, 0.0f, GROUND_TOP - fGroundDepth / 2.0f, WORLD_WIDTH, fGroundDepth, MATERIAL_GROUND, earth);

            level.addRenderRegion(0.0f, 0.0f, WORLD_WIDTH * 4.0f, WORLD_HEIGHT * 4.0f);
            return level;
        }

        private static LevelFile.Look frameLook(int iAnimation)
        {
            LevelFile.Look look = new LevelFile.Look();
            look.m_iAnimation = iAnimation;
            return look;
        }

        /// <summary>
        /// project_Z_NN: the zone's building with its pass line and bombs, the neighbour if the
        /// zone names the project, and a camera that shows them standing on the ground.
        ///
        /// The frames are dynamic bodies resting on each other: the level holds its physics
        /// until the bombs go off, and a cut column's pieces and everything above them then
        /// fall. A bomb cuts CUT_HEIGHT out of the column it sits on, so a storey whose columns
        /// are all cut comes down that far; one with a column left keeps its beam up. The pass
        /// line asks (on expert) for every storey to come down, and the par payout is what
        /// doing so on expert pays: the height bonus (150 a unit of height lost) and the expert
        /// bonus (2500).
        /// </summary>
        private static LevelFile buildProject(string pszName, Zone zone, int iProject)
        {
            LevelFile level = createLevel(pszName);

            int iStoreys = zone.m_iStoreys + (iProject > 5 ? 1 : 0);
            int iColumns = zone.m_iBays + 1;
            float fColumnHeight = MIN_COLUMN_HEIGHT + (iProject - 1) % 5;
            float fStep = COLUMN_WIDTH + BAY_WIDTH;
            float fWidth = zone.m_iBays * fStep + COLUMN_WIDTH;
            float fLeft = -fWidth / 2.0f;
            float fStorey = fColumnHeight + BEAM_HEIGHT;

            for (int iStorey = 0; iStorey < iStoreys; ++iStorey)
            {
                float fBase = GROUND_TOP + iStorey * fStorey;
                for (int iColumn = 0; iColumn < iColumns; ++iColumn)
                {
                    level.addBox(LevelFile.BODY_DYNAMIC, fLeft + COLUMN_WIDTH / 2.0f + iColumn * fStep, fBase + fColumnHeight / 2.0f,
                        COLUMN_WIDTH, fColumnHeight, MATERIAL_CONCRETE, frameLook(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL));
                }
                level.addBox(LevelFile.BODY_DYNAMIC, 0.0f, fBase + fColumnHeight + BEAM_HEIGHT / 2.0f,
                    fWidth, BEAM_HEIGHT, MATERIAL_STEEL, frameLook(AnimationConstants.ANIM_1_XTILE_1_IND_WALL));
            }

            float fRoof = GROUND_TOP + iStoreys * fStorey;
            float fRight = -fLeft;
            if (zone.m_neighbours.Contains(iProject))
            {
                LevelFile.Sensor sensor = new LevelFile.Sensor();
                sensor.m_iFilter = SENSOR_TRIGGER_ON_ALL;
                sensor.m_iInput = SENSOR_INPUT_ENTER;
                sensor.m_iAction = SENSOR_ACTION_CUSTOM;
                sensor.m_actionParams = new float[] { CUSTOM_ACTION_HIT_BUILDING };
                int iSensor = level.addSensor(sensor);

                float fNeighbourLeft = fRight + NEIGHBOUR_GAP;
                float fNeighbourHeight = fRoof + NEIGHBOUR_RISE;
                LevelFile.Look wall = new LevelFile.Look();
                wall.m_fRed = 0.62f;
                wall.m_fGreen = 0.66f;
                wall.m_fBlue = 0.72f;
                level.addBox(LevelFile.BODY_STATIC, fNeighbourLeft + NEIGHBOUR_WIDTH / 2.0f, GROUND_TOP + fNeighbourHeight / 2.0f,
                    NEIGHBOUR_WIDTH, fNeighbourHeight, MATERIAL_GROUND, wall, "nearbyBuilding", iSensor);

                LevelFile.Look blocker = new LevelFile.Look();
                blocker.m_fRed = 0.4f;
                blocker.m_fGreen = 0.4f;
                blocker.m_fBlue = 0.4f;
                blocker.m_bVisible = false;
                level.addBox(LevelFile.BODY_STATIC, fRight + NEIGHBOUR_GAP / 2.0f, GROUND_TOP + fNeighbourHeight / 2.0f,
                    BLOCKER_WIDTH, fNeighbourHeight, MATERIAL_BLOCKER, blocker, "blocker");
                fRight = fNeighbourLeft + NEIGHBOUR_WIDTH;
            }

            level.addVariable("passHeight", fRoof - iStoreys * CUT_HEIGHT + PASS_MARGIN);
            level.addVariable("parPayout", HEIGHT_BONUS * iStoreys * CUT_HEIGHT + EXPERT_BONUS);
            level.addVariable("button1", BOMB_TYPE_NORMAL);
            level.addVariable("button2", BOMB_TYPE_NONE);

            for (int i = 0; i < iStoreys * iColumns; ++i)
            {
                LevelFile.Bomb bomb = new LevelFile.Bomb();
                bomb.m_iType = BOMB_TYPE_NORMAL;
                bomb.m_fForce = BOMB_FORCE_NORMAL;
                bomb.m_fRadius = BOMB_RADIUS;
                bomb.m_iMainController = Physics.CONTROLLER_BOMBANIMATIONS;
                bomb.m_iExplosionController = Physics.CONTROLLER_BOMBANIMATIONS;
                bomb.m_iMainAnimation = AnimationConstants.ANIM_1_NOTILE_1_DYNAMITE_PLACED & 0xFF;
                bomb.m_iExplosionAnimation = AnimationConstants.ANIM_1_NOTILE_1_EXPLOSION & 0xFF;
                level.addBomb(bomb);
            }

            setCamera(level, Math.Max(-fLeft, fRight), fRoof);
            return level;
        }

        /// <summary>
        /// Frames the level from a quarter of the view below the ground (the HUD's buttons lie
        /// there) to above fTop, at least fHalfWidth either side of x = 0.
        /// </summary>
        private static void setCamera(LevelFile level, float fHalfWidth, float fTop)
        {
            float fZoom = Math.Max(MIN_ZOOM, Math.Max((fTop + CAMERA_TOP_MARGIN) / (VIEW_HEIGHT * 0.75f), (fHalfWidth + CAMERA_SIDE_MARGIN) * 2.0f / VIEW_WIDTH));
            level.setCamera(0.0f, GROUND_TOP + VIEW_HEIGHT * fZoom / 4.0f, fZoom);
        }

        /// <summary>
        /// template_L_S: the ground and the "grid" region standing on it, as wide as the size
        /// asks; the camera shows the grid.
        /// </summary>
        private static LevelFile buildTemplate(string pszName, int iSize)
        {
            if (iSize < 1 || iSize > s_gridWidths.Length)
            {
                throw new InvalidDataException("levels.txt: template size " + iSize + " is not 1 to " + s_gridWidths.Length);
            }
            LevelFile level = createLevel(pszName);
            float fGridWidth = s_gridWidths[iSize - 1];
            level.addRegion("grid", 0.0f, GROUND_TOP + GRID_HEIGHT / 2.0f, fGridWidth, GRID_HEIGHT);
            setCamera(level, fGridWidth / 2.0f, GROUND_TOP + GRID_HEIGHT);
            return level;
        }
    }
}
