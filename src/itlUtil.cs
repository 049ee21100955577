using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using ELVEVIO;

#if WINDOWS_PHONE
using MainApp = Implode.MainPhoneApp;
#else
using MainApp = Implode.MainMetroApp;
#endif

namespace Implode
{
    public static class itlUtil
    {

        //	debug printf
        [System.Diagnostics.Conditional("DEBUG")]
	    public static void DBGPRINTF(string message)
	    {
	    }
			
	    //	debug assert
        [System.Diagnostics.Conditional("DEBUG")]
	    public static void ELVEVIO_ASSERT(bool bValue)
	    {
	    }
	
	    public static void SAFE_DELETE(Object pObject)
	    {
		    if (pObject is System.IDisposable)
            {
                ((System.IDisposable)pObject).Dispose();
            }
	    }
	
	    public static bool SAFE_RELEASE_REF(Object pObject)
	    {
		    if(pObject != null && pObject is elvevioRefObject)
		    {
			    if(((elvevioRefObject)pObject).unref()==0)
			    {
				    return true;
			    }
			    else
				    return false;
		    }
		    return false;
	    }
    }
    
}
