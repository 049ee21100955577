using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Implode
{
    /// <summary>
    /// Only POPUP_NONE and the first entry have explicit values; each later one counts up by one.
    /// </summary>
    public enum ePopupType
    {
        POPUP_NONE = -1,
        POPUP_CONNECTION_FAILED = 0,
        POPUP_SUBMISSION_FAILED,
        POPUP_SUBMISSION_SUCCESSFUL,
        POPUP_DIFFICULTY_CHANGED,
        POPUP_SUBMIT_NO_NAME,
        POPUP_SUBMIT_NO_SCORE,
        POPUP_PLACE_BOMBS_HELP,
        /// <summary>
        /// The test and save checks come in matching pairs, one for each action, with the same four
        /// failure reasons.
        /// </summary>
        POPUP_PLACE_DELAY_BOMBS_HELP,
        POPUP_CHOOSE_DIFFICULTY,
        POPUP_CLEAR_DATA,
        POPUP_ENGINEER_UNLOCKED,
        POPUP_WAYFARER_UNLOCKED,
        POPUP_OUTDOORS_UNLOCKED,
        POPUP_PRODIGY_UNLOCKED,
        POPUP_ZONE14_UNLOCKED,
        POPUP_ZONE15_UNLOCKED,
        POPUP_CANT_ADD_ZONE_BAD_NAME,
        POPUP_CANT_ADD_ZONE_MAX_ZONES,
        POPUP_CANT_ADD_ZONE_NO_NAME,
        POPUP_EDITOR_NEW_TEMPLATE,
        POPUP_DELETE_ZONE,
        POPUP_DELETE_PROJECT,
        POPUP_EDITOR_SAVE_LEVEL,
        POPUP_EDITOR_EXIT_NO_SAVE,
        POPUP_EDITOR_TEST_INVALID_PASSLINE,
        POPUP_EDITOR_TEST_NOT_ENOUGH_FRAMES,
        POPUP_EDITOR_TEST_NOT_ENOUGH_CONCRETE,
        POPUP_EDITOR_TEST_INVALID_BOMBS,
        POPUP_EDITOR_SAVE_INVALID_PASSLINE,
        POPUP_EDITOR_SAVE_NOT_ENOUGH_FRAMES,
        POPUP_EDITOR_SAVE_NOT_ENOUGH_CONCRETE,
        POPUP_EDITOR_SAVE_INVALID_BOMBS,
        POPUP_EDITOR_TUTORIAL_WELCOME,
        POPUP_EDITOR_TUTORIAL_START,
        POPUP_IPHONE_TUTORIAL_LARGE,
        POPUP_IPHONE_TUTORIAL_7A,
        POPUP_REMOVE_BOMBS,
        POPUP_CONNECTING,
        POPUP_UPLOAD_RENAME_ZONE,
        POPUP_UPLOAD_SUBMIT_SUCCESS,
        POPUP_UPLOAD_SUBMIT_CONFIRM,
        POPUP_FAILED,
        POPUP_CANT_CONNECT,
        POPUP_SUCCESS,
        POPUP_CANT_SUBMIT,
        POPUP_LOGIN_FAILED,
        POPUP_REMINDER_TRASHCAN,
        POPUP_EDITOR_MENU,
        POPUP_EDITOR_TEST,
        POPUP_EDITOR_MAX_FRAMES,
        POPUP_IPHONE_TUTORIAL_BASIC,
        POPUP_DEVICE_BACK_BUTTON_PRESSED,
        POPUP_TRIAL_FEATURE_NOT_AVAILABLE,
        POPUP_TRIAL_UPSELL,
        POPUP_TRIAL_EDITOR_SAVE_SUBMIT,
        POPUP_NOT_LOGGED_IN,
        POPUP_PURCHASES_DISABLED,
        POPUP_NETWORKING_DISABLED,
        POPUP_GAMESCOM,
        POPUP_RESET_OPTIONS,
        POPUP_CONFIRM_EXIT_GAMEPLAY,
        POPUP_UNKNOWN_ERROR,
        POPUP_CONFIRM_CHANGE_AUDIO,
    };
}
