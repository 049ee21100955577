using System;
using System.IO;

using Microsoft.Xna.Framework;
using System.Text;
using System.IO.IsolatedStorage;

namespace Implode
{
    /// <summary>
    /// Wraps a byte buffer with a single cursor shared by all read and write calls. Multi-byte
    /// integers are stored high byte first, while floats use the platform's BitConverter byte
    /// order.
    /// </summary>
    public class FileIO
    {
        /// <summary>
        /// Values returned as int by close(); FILEIO_OK is zero so callers can test for success
        /// against zero.
        /// </summary>
        public enum eFileIOReturnCode
        {
            FILEIO_OK			= 0,
            FILEIO_UNKNOWN		= 1,
            FILEIO_DISK_FULL	= 2,
        }

        /// <summary>
        /// Only WRITE makes close() touch storage; the other kinds are in-memory buffers that
        /// close() leaves alone.
        /// </summary>
        protected enum FileIOType
        {
            READ,
            WRITE,
            DATA_STREAM,
            DATA_IGLSTREAM
        };

        // Used to create a file object for reading from the device.
        public static FileIO createInstance(string filename)
        {
            FileIO file = new FileIO();
            if (file == null)
            {
                return null;
            }

            // The store separates directories with '/'; the game's names use '\\'.
            file.m_pFilename = filename.Replace('\\', '/');

            IsolatedStorageFile IFS = IsolatedStorageFile.GetUserStoreForApplication();
            IsolatedStorageFileStream MyStream = null;

            try
            {
                // Isolated storage is checked first so a saved copy overrides the content file of
                // the same name.
                if (IFS.FileExists(file.m_pFilename))
                {
                    MyStream = IFS.OpenFile(file.m_pFilename, FileMode.Open);
                }
            }
            catch (FileNotFoundException e)
            {
            }
            catch (Exception e)
            {
            }

            // A single Read call is trusted to fill the buffer; a short read would leave the tail
            // zeroed with m_iLength unchanged.
            if (MyStream != null)
            {
                file.m_iLength = (uint)MyStream.Length;
                file.m_pBuffer = new byte[file.m_iLength];

                MyStream.Read(file.m_pBuffer, 0, (int)file.m_iLength);
                MyStream.Dispose();
            }
            else
            {
                // Fallback to the read-only content files shipped with the title; if neither
                // source has the file, null is returned.
                try
                {
                    System.IO.Stream MyStream2 = TitleContainer.OpenStream(filename);

                    file.m_iLength = (uint)MyStream2.Length;
                    file.m_pBuffer = new byte[file.m_iLength];

                    MyStream2.Read(file.m_pBuffer, 0, (int)file.m_iLength);
                    MyStream2.Dispose();
                }
                catch (Exception e)
                {
                    return null;
                }
            }

            file.m_eType = FileIOType.READ;
            return file;
        }

        // Used to create a file object for writing the device.
        public static FileIO createInstance(uint iLength, string filename)
        {
            FileIO file = new FileIO();
            if (file == null)
            {
                return null;
            }

            // The buffer is fixed at iLength bytes; writing past it throws
            // IndexOutOfRangeException rather than growing it.
            file.m_iLength = iLength;
            file.m_pBuffer = new byte[file.m_iLength];
            file.m_pFilename = filename.Replace('\\', '/');
            file.m_eType = FileIOType.WRITE;

            return file;
        }

        // Used when we want to create an Empty object, then use the data member functions to push values into it.
        public static FileIO createInstance(uint iLength)
        {
            FileIO file = new FileIO();
            if (file == null)
            {
                return null;
            }

            file.m_iLength = iLength;
            file.m_pBuffer = new byte[file.m_iLength];

            file.m_eType = FileIOType.DATA_STREAM;
            return file;
        }

        // Used when we already have generated the byte stream database, and we need to put it under th FileIO structure (this is so reading is easy).
        public static FileIO createInstance(uint iLength, byte[] pBuffer)
        {
            FileIO file = new FileIO();
            if (file == null)
            {
                return null;
            }

            file.m_iLength = iLength;
            // The caller's array is kept, not copied, so later changes to it show through this
            // object.
            file.m_pBuffer = pBuffer;

            file.m_eType = FileIOType.DATA_IGLSTREAM;
            return file;
        }

        // Check and see if we can find a file in the storage device.
        public static bool fileExists(string filename)
        {
            IsolatedStorageFile IFS = IsolatedStorageFile.GetUserStoreForApplication();

            try
            {
                return IFS.FileExists(filename.Replace('\\', '/'));
            }
            catch (Exception e)
            {
                return false;
            }
        }

        // Check and see if we can find a directory in the storage device.
        public static bool directoryExists(string directoryName)
        {
            IsolatedStorageFile IFS = IsolatedStorageFile.GetUserStoreForApplication();

            try
            {
                return IFS.DirectoryExists(directoryName.Replace('\\', '/'));
            }
            catch (Exception e)
            {
                return false;
            }
        }

        // Create a directory on the isolate storage for the given operating system.
        public static bool createDirectory(string directoryName)
        {
            IsolatedStorageFile IFS = IsolatedStorageFile.GetUserStoreForApplication();

            try
            {
                IFS.CreateDirectory(directoryName.Replace('\\', '/'));
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        // Simulated "close" of a file object, which with C/C++ you also flush the file and free the memory.
        // But we know the app will be alive for the duration, so you dont clean up, you just flush the file.
        public static int close(FileIO pFile)
        {
            // Types other than WRITE always return FILEIO_OK without any I/O.
            int returnCode = (int)eFileIOReturnCode.FILEIO_OK;

            // Read files will just get discarded.  No need to write it.  If it is a stream, the application
            // will later use this buffer to create something else.  Same logic applies to when data was sent
            // to us via elvevio.
            if (pFile.m_eType == FileIOType.WRITE)
            {
                IsolatedStorageFile IFS = IsolatedStorageFile.GetUserStoreForApplication();
                IsolatedStorageFileStream MyStream = null;

                try
                {
                    // If we dont have enough room
                    if (IFS.AvailableFreeSpace < pFile.getLength())
                    {
                        return (int)eFileIOReturnCode.FILEIO_DISK_FULL;
                    }

                    // FileMode.Create truncates an existing file, so the whole buffer replaces it;
                    // all m_iLength bytes are written, even if fewer were filled.
                    MyStream = IFS.OpenFile(pFile.m_pFilename, FileMode.Create);
                    MyStream.Write(pFile.m_pBuffer, 0, (int)pFile.m_iLength);
                    MyStream.Dispose();
                }
                catch (Exception e)
                {
                    returnCode = (int)eFileIOReturnCode.FILEIO_UNKNOWN;
                }
            }

            return returnCode;
        }

        public static void remove(string filename)
        {
            remove(filename, false);
        }

        // removing a file.
        public static void remove(string filename, bool isDirectory)
        {
            filename = filename.Replace('\\', '/');
            IsolatedStorageFile IFS = IsolatedStorageFile.GetUserStoreForApplication();

            try
            {
                if (isDirectory)
                {
                    if (IFS.DirectoryExists(filename))
                    {
                        // Recursively delete the files, then the directory.
                        string[] files = IFS.GetFileNames(filename + "/*");
                        for (int i = 0; i < files.Length; ++i)
                        {
                            IFS.DeleteFile(filename + "/" + files[i]);
                        }

                        IFS.DeleteDirectory(filename);
                    }
                }
                else
                {
                    if (IFS.FileExists(filename))
                    {
                        IFS.DeleteFile(filename);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        // Write a single byte of info into the file.
        public void writeByte(byte value)
        {
            // No bounds check; the cursor advances even if the write throws, so the position is
            // past the failed byte.
            m_pBuffer[m_iByteAt++] = value;
        }

        // Write a two byte integer into the file.
        public void writeShort(ushort value)
        {
            // Big-endian: 0x1234 is written as 0x12 then 0x34, matching readShort.
            writeByte((byte)((value >> 8) & 0xff));
            writeByte((byte)((value) & 0xff));
        }

        // Write a four byte integer into the file
        public void writeInt(uint value)
        {
            writeByte((byte)((value >> 24) & 0xff));
            writeByte((byte)((value >> 16) & 0xff));
            writeByte((byte)((value >> 8) & 0xff));
            writeByte((byte)((value) & 0xff));
        }

        // Write a four byte floating point value into the file.
        public void writeFloat(float value)
        {
            try
            {
                // Byte order follows BitConverter, unlike writeInt; readFloat uses the same order,
                // so the pair round-trips on one platform.
                byte[] data = BitConverter.GetBytes(value);
                for (int i = 0; i < 4; ++i)
                {
                    writeByte(data[i]);
                }
            }
            catch (Exception e)
            {
            }
        }

        // Write a single byte of info into the file.
        public void writeBool(bool value)
        {
            if (value)
            {
                writeByte(1);
            }
            else
            {
                writeByte(0);
            }
        }

        // Write out a string of a given length.
        public void writeString(string pString)
        {
            writeString(pString, false);
        }

        // Write out a string of a given length.  If it is unicode, the output is a little
        // different to handle 16 bit format.
        public void writeString(string pString, bool bUnicode)
        {
            if (bUnicode)
            {
                // Length prefix is 16 bits and counts UTF-16 code units; each char is written as
                // two big-endian bytes.
                writeShort((ushort)pString.Length);
                for (int i = 0; i < pString.Length; ++i)
                {
                    writeShort(pString[i]);
                }
            }
            else
            {
                // The 8-bit form truncates both the length and each char to one byte, so strings
                // over 255 chars or non-Latin-1 chars are corrupted.
                writeByte((byte)(pString.Length));
                for (int i = 0; i < pString.Length; ++i)
                {
                    writeByte((byte)(pString[i]));
                }
            }
        }

        // Write out a byte stream to the file.
        public void writeStream(byte[] pSrc, uint size)
        {
            // The caller must ensure size fits in both pSrc and the remaining buffer.
            for (uint i = 0; i < size; ++i)
            {
                m_pBuffer[m_iByteAt++] = pSrc[i];
            }
        }

        // Read a single byte of info from the file.
        public byte readByte()
        {
            return m_pBuffer[m_iByteAt++];
        }

        // Read a two byte value from the file.
        public ushort readShort()
        {
            ushort value = 0;
            // Mirrors writeShort: high byte first, e.g. bytes 0x12, 0x34 give 0x1234.
            value |= (ushort)(readByte() << 8);
            value |= (ushort)(readByte());

            return value;
        }

        // Read a four byte value from the file.
        public uint readInt()
        {
            uint value = 0;
            value |= (uint)(readByte() << 24);
            value |= (uint)(readByte() << 16);
            value |= (uint)(readByte() << 8);
            value |= (uint)(readByte());

            return value;
        }

        // Read a four byte floating point value from the file.  Yeah, some
        // platforms this can be different.  Excellent link:
        // http://www.codeproject.com/KB/cpp/endianness.aspx
        public float readFloat()
        {
            float value = 0;

            byte[] data = new byte[4];

            for (int i = 0; i < 4; ++i)
            {
                data[i] = readByte();
            }

            value = BitConverter.ToSingle(data, 0);

            return value;
        }

        // Read a single byte of info from the file.
        public bool readBool()
        {
            byte value = readByte();
            // Any byte other than 1 reads as false, including 2 or more.
            if (value == 1)
            {
                return true;
            }

            return false;
        }

        // Read out a string that is either unicode (16bit) or 8 bit in size.
        public string readString(bool isUnicode)
        {
            string returnMe = null;

            // Unicode
            if (isUnicode)
            {
                ushort length = readShort();
                // A zero length gives an empty string, never null.
                if (length != 0)
                {
                    char[] letters = new char[length];
                    ushort i = 0;
                    for (; i < length; ++i)
                    {
                        letters[i] = (char)readShort();
                    }

                    returnMe = new string(letters);

                    // Unicode strings turn the two-char sequence backslash-n into a real newline;
                    // the 8-bit path does not, so the two forms do not decode alike.
                    returnMe = returnMe.Replace("\\n", "\n");
                }
                else
                {
                    returnMe = "";
                }
            }
            else
            {
                byte length = readByte();
                if (length != 0)
                {
                    char[] letters = new char[length];
                    for (byte i = 0; i < length; ++i)
                    {
                        letters[i] = (char)(readByte());
                    }
                    returnMe = new string(letters);
                }
                else
                {
                    returnMe = "";
                }
            }

            return returnMe;
        }

        // Read out a byte stream from the file.
        public void readStream(byte[] pDst, uint size)
        {
            // Mirrors writeStream: size bytes are copied from the cursor into pDst[0..size-1].
            for (uint i = 0; i < size; ++i)
            {
                pDst[i] = m_pBuffer[m_iByteAt++];
            }
        }

        // Rename a file/folder.
        public static void rename(string pszFilename, string pszNewFilename)
        {
            // The source is deleted even when the copy fails, since copy's result is not checked.
            copy(pszFilename, pszNewFilename, false);

            IsolatedStorageFile IFS = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                IFS.DeleteFile(pszFilename.Replace('\\', '/'));
            }
            catch (Exception e)
            {
            }
        }

        // Copy a file (or a folder, if it is expected to copy an entire folder).
        public static bool copy(string pszFilename, string pszNewFilename, bool bIsDirectory)
        {
            pszFilename = pszFilename.Replace('\\', '/');
            pszNewFilename = pszNewFilename.Replace('\\', '/');
            IsolatedStorageFile IFS = IsolatedStorageFile.GetUserStoreForApplication();

            IsolatedStorageFileStream MyStream = null;
            byte[] bytes = null;

            try
            {
                // Copy the files over.
                if (bIsDirectory)
                {
                    if (IFS.DirectoryExists(pszFilename))
                    {
                        // Copy each file of the directory.
                        string[] files = IFS.GetFileNames(pszFilename + "/*");
                        for (int i = 0; i < files.Length; ++i)
                        {
                            // Files are processed one at a time, and copying stops at the first
                            // exception, leaving a partial copy with false returned.
                            MyStream = IFS.OpenFile(pszFilename + "/" + files[i], FileMode.Open);
                            bytes = new byte[MyStream.Length];
                            MyStream.Read(bytes, 0, bytes.Length);
                            MyStream.Close();
                            MyStream.Dispose();

                            // Make sure the directory exists.
                            if (!directoryExists(pszNewFilename))
                            {
                                createDirectory(pszNewFilename);
                            }

                            // Create/dump the file contents.
                            FileIO file = FileIO.createInstance((uint)bytes.Length, pszNewFilename + "\\" + files[i]);
                            file.writeStream(bytes, (uint)bytes.Length);
                            // The close() result is ignored, so a disk-full condition on one file
                            // is not reported.
                            FileIO.close(file);

                            bytes = null;
                        }
                    }
                }
                else
                {
                    MyStream = IFS.OpenFile(pszFilename, FileMode.Open);
                    bytes = new byte[MyStream.Length];
                    MyStream.Read(bytes, 0, bytes.Length);
                    MyStream.Close();
                    MyStream.Dispose();


                    // An existing destination is overwritten.
                    MyStream = IFS.OpenFile(pszNewFilename, FileMode.Create);
                    MyStream.Write(bytes, 0, bytes.Length);
                    MyStream.Close();
                    MyStream.Dispose();

                    bytes = null;
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        // Skip forward a given number of bytes in the file when we are reading.
        public void skip(uint iAmount)
        {
            // No bounds check; a later read past the end throws.
            m_iByteAt += iAmount;
        }

        // Reset the read position back to the start of the file.
        public void reset()
        {
            m_iByteAt = 0;
        }

        // Get the length of the file.
        public uint getLength()
        {
            return m_iLength;
        }

        protected FileIO()
        {
            // Initialize the buffers.
            m_iLength = 0;
            m_iByteAt = 0;
            m_pBuffer = null;
            m_pFilename = null;
        }

        protected uint m_iLength;
        protected uint m_iByteAt;
        protected byte[] m_pBuffer;
        protected string m_pFilename;

        protected FileIOType m_eType;
    }
}
