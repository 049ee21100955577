/*
 * Defines the callbacks an itlURLConnection reports to: the response with its content length, each
 * chunk of received bytes, a failure message, and completion.
 */
using System;
using System.Net;
using Microsoft.Xna.Framework.GamerServices;
using System.Windows;

namespace Implode
{
    public interface itlURLConnectionDelegate
    {
        void didReceiveResponse(itlURLConnection connection, WebResponse response, long contentLength);
        void didReceiveData(itlURLConnection connection, byte[] data);
        void didFailWithError(itlURLConnection connection, String error);
        void connectionDidFinishLoading(itlURLConnection connection);
    }
}
