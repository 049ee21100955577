using System.Collections.Generic;
using Implode;

namespace ContentBuilder
{
    /// <summary>
    /// gamephysics.dat, read by itlPhysicsLibrary.createInstance with FileIO: u16 level count,
    /// u16 animation controller count, the controllers (itlAnimationController: f32 scale,
    /// f32 x offset, f32 y offset, u8 animation count, u8 animation set, one u8 transition per
    /// animation), u16 settings count, the itlSettings records (f32 Hz, u32 Iterations,
    /// f32 MouseJointDampening, f32 MouseJointMaxForce, u8 SingleStep), then level count u32
    /// hashes of the level files.
    ///
    /// The controllers are the bombs', at the indices AnimControllerConstants gives and the
    /// level files name; each covers one animation set. The one settings record (index 0, which
    /// every level names) steps at 30 Hz, the game's frame rate; warm starting and the other
    /// members keep itlSettings' defaults.
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// AnimControllerConstants.ANIMCONTROLLER_BOMBANIMATIONS, the controller of the normal
        /// bomb and its explosion, which the official levels' bombs name.
        /// </summary>
        public const int CONTROLLER_BOMBANIMATIONS = 0;

        /// <summary>
        /// An animation of each controller's set, by controller index (AnimControllerConstants):
        /// an animation dcAiBomb plays through that controller.
        /// </summary>
        private static readonly int[] s_controllerAnimations =
        {
            AnimationConstants.ANIM_1_NOTILE_1_DYNAMITE_PLACED,     // 0 BOMBANIMATIONS
            AnimationConstants.ANIM_1_NOTILE_2_BB_EXP,              // 1 BOMBBLAST
            AnimationConstants.ANIM_1_NOTILE_6_DB_PLACED,           // 2 DIRBOMBS
            AnimationConstants.ANIM_1_NOTILE_6_DB_EXPLOSION,        // 3 DIREXPLOSION
            AnimationConstants.ANIM_1_NOTILE_8_DELAY_BOMB_PLACED,   // 4 DELAYBOMBS
            AnimationConstants.ANIM_1_NOTILE_10_BHB_PLACED,         // 5 U6_BHBOMB
            AnimationConstants.ANIM_1_NOTILE_10_BH_EXPL,            // 6 U6_BHEXPLOSION
        };

        /// <summary>
        /// World units per sprite: the animations' sprites are 10 pixels, one unit at scale 1, and
        /// a bomb covers 2 x 3 units.
        /// </summary>
        private const float CONTROLLER_SCALE = 2.5f;

        // itlAnimationController.AnimationTransition
        private const byte PLAY_LOOP = 1;
        private const byte PLAY_ONCE_AND_HIDE = 3;

        private const float SETTINGS_HZ = 30.0f;
        private const uint SETTINGS_ITERATIONS = 8;
        private const float SETTINGS_MOUSE_JOINT_DAMPENING = 0.7f;
        private const float SETTINGS_MOUSE_JOINT_MAX_FORCE = 1000.0f;

        public static byte[] build(List<string> levels)
        {
            SortedDictionary<string, int> animations = DataFiles.getConstants(typeof(AnimationConstants));
            int[] counts = Animations.getAnimationCounts();

            ContentFile pFile = ContentFile.createInstance();
            pFile.writeShort((ushort)levels.Count);

            pFile.writeShort((ushort)s_controllerAnimations.Length);
            foreach (int iAnimation in s_controllerAnimations)
            {
                int iSet = iAnimation >> 8;
                pFile.writeFloat(CONTROLLER_SCALE);
                pFile.writeFloat(0.0f);
                pFile.writeFloat(0.0f);
                pFile.writeByte((byte)counts[iSet]);
                pFile.writeByte((byte)iSet);
                for (int i = 0; i < counts[iSet]; ++i)
                {
                    pFile.writeByte(isExplosion(animations, (iSet << 8) | i) ? PLAY_ONCE_AND_HIDE : PLAY_LOOP);
                }
            }

            pFile.writeShort(1);
            pFile.writeFloat(SETTINGS_HZ);
            pFile.writeInt(SETTINGS_ITERATIONS);
            pFile.writeFloat(SETTINGS_MOUSE_JOINT_DAMPENING);
            pFile.writeFloat(SETTINGS_MOUSE_JOINT_MAX_FORCE);
            pFile.writeByte(0);

            foreach (string level in levels)
            {
                pFile.writeInt(ELVEVIO.elvevioHash.hashValue(level));
            }
            return pFile.getBytes();
        }

        /// <summary>
        /// Explosions play once and hide, so a bomb's explosion ends (dcAiBomb removes the bomb
        /// then); every other animation loops. An explosion is an animation whose AnimationConstants
        /// name has EXP in it (EXPLOSION, BB_EXP, BH_EXPL).
        /// </summary>
        private static bool isExplosion(SortedDictionary<string, int> animations, int iId)
        {
            foreach (KeyValuePair<string, int> animation in animations)
            {
                if (animation.Value == iId)
                {
                    return animation.Key.Contains("_EXP");
                }
            }
            return false;
        }
    }
}
