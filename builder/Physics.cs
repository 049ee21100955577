namespace ContentBuilder
{
    /// <summary>
    /// gamephysics.dat, read by itlPhysicsLibrary.createInstance with FileIO: u16 level count,
    /// u16 animation controller count, the controllers, u16 settings count, the itlSettings
    /// records (f32 Hz, u32 Iterations, f32 MouseJointDampening, f32 MouseJointMaxForce,
    /// u8 SingleStep), then level count u32 level hashes. This first version holds one settings
    /// record (30 Hz, the game's frame rate) and no controllers or levels; the levels, their list
    /// and the bombs' animation controllers are added here with the level files.
    /// </summary>
    public static class Physics
    {
        public static byte[] build()
        {
            ContentFile pFile = ContentFile.createInstance();
            pFile.writeShort(0);

            pFile.writeShort(0);

            pFile.writeShort(1);
            pFile.writeFloat(30.0f);
            pFile.writeInt(8);
            pFile.writeFloat(0.7f);
            pFile.writeFloat(1000.0f);
            pFile.writeByte(0);

            return pFile.getBytes();
        }
    }
}
