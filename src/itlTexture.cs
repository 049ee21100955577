/*
 * Wraps an XNA Texture2D taken from an archive entry found by hash, from a file read through
 * FileIO, or from a texture the caller already has. Each factory returns null when its source
 * cannot be opened and otherwise returns an instance with m_texture set. The two loading overloads
 * decode bytes with Texture2D.FromStream on MainApp.graphics.GraphicsDevice, so that device must
 * exist before they are called.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System.IO;
using ELVEVIO;


namespace Implode
{
    /// <summary>
    /// generate a 2d texture for rendering and manipulation.  XNA 
    /// </summary>
    public class itlTexture
    {
	    public Texture2D m_texture;

        // instances are created through createInstance
        private itlTexture()
        {
        }

        // create a new instance of a texture
        public static itlTexture createInstance(uint iFileHash, string pszArchivename, bool bIsCompressed)
        {

	        Texture2D texture;
	        itlTexture t;
		
	        // A null stream means the archive entry could not be opened, and no texture is made.
	        elvevioInputStream inputStream= elvevioInputStream.createInstance((uint)iFileHash, pszArchivename  );

	        if (inputStream == null)
	        {
		        return null;
	        }

            // The whole entry is copied into memory and decoded from there, and both streams are
            // closed once decoding returns.
            MemoryStream mstream = new MemoryStream(inputStream.transferBuffer());
            texture = Texture2D.FromStream(MainApp.graphics.GraphicsDevice, mstream);
            mstream.Close();

	        inputStream.close();

	        if (texture == null)
	        {
                return null;
	        }

            t = new itlTexture();
	
	        if (t == null)
	        {
                return null;
	        }

            t.m_texture = texture;
	        return t;
        }

        // create a new instance of a texture using an XNA preloaded texture
        public static itlTexture createInstance(Texture2D pTex)
        {
	        itlTexture t;
	        t = new itlTexture();

	        if (t == null)
	        {
                return null;
	        }

	        // The given texture is wrapped without copying, so it is disposed when this wrapper is
	        // finalized, even if the caller still holds it.
	        if (pTex == null)
	        {
                return null;
            }

            t.m_texture = pTex;
	        return t;
        
        }

        // create a new instance of a texture given a filename. 
        public static itlTexture createInstance(string sFilename)
        {
            itlTexture t;
            t = new itlTexture();
            if (t == null)
            {
                return null;
            }

            FileIO fio = FileIO.createInstance(sFilename);

            if (fio == null)
            {
                return null;
            }

            // The buffer is sized from getLength and filled by a single readStream call before
            // decoding.
            Byte[] tbuf = new Byte[fio.getLength()];
            fio.readStream(tbuf, fio.getLength());

            MemoryStream mstream = new MemoryStream(tbuf);

            Texture2D texture;
            texture = Texture2D.FromStream(MainApp.graphics.GraphicsDevice, mstream);
            tbuf = null;

            mstream.Close();
            FileIO.close(fio);

            if (texture == null)
            {
                return null;
            }
            
            t.m_texture = texture;

            return t;

        }
	
	

        // destructor
        ~itlTexture()
        {
            // The finalizer runs only when the garbage collector reclaims the wrapper, so the
            // texture is released at that point rather than at a fixed moment.
            if (m_texture != null)
            {
                m_texture.Dispose();
                
            }
            m_texture = null;
        }

        // get width of texture
        public uint pixelsWide()
        {
	        // Width and height come straight from the held texture, cast from int to uint.
	        return (uint)m_texture.Width;
        }

        // get height of texture
        public uint pixelsHigh()
        {
	        return (uint)m_texture.Height;
        }

        // bind/set this texture for current drawing
        public bool bind()
        {
	        // Does no binding work and always reports success.
	        return true;
        }

        public void clampU()
        {
        }
        public void dontClampU()
        {
        }
        public void clampV()
        {
        }
        public void dontClampV()
        {
        }

    } 
}
