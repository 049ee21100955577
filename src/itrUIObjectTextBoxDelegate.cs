/*
 * Receives the text box and its text when its keyboard closes.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Implode
{
    public interface itrUIObjectTextBoxDelegate
    {
        void onKeyboardClosed(itrUIObjectTextBox sender, String text);
    }
}
