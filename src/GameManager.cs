using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Box2D.XNA;
using ELVEVIO;

namespace Implode
{
    /// <summary>
    /// Base of the game's controller. EngineManager, PhysicsView, the level code and the views call
    /// the game through this type; syveTiaManager supplies the game. LoadHudView, ResumePhysics and
    /// PausePhysics carry base work that the overrides call.
    /// </summary>
    public abstract class GameManager
    {
        public abstract void Terminate();
        public abstract void ReceiveMemoryWarning();
        public abstract void ResignActive();
        public abstract void BecomeActive(bool bUpdateFromTrialMode);
        public abstract void Accelerometer();

        public abstract void Setup();
        public abstract void SetupLong();
        public abstract void Update(float fElapsedTime);
        public abstract void Render();
        public abstract void RenderBehindPhysics();

        public abstract void LevelLoad();
        public abstract void LevelUnload();
        public abstract Boolean LoadStart();
        public abstract Boolean LoadEnd();
        public abstract void Reset();

        public abstract Boolean MouseDown(Vector2 screenPoint, Vector2 worldPoint, Boolean actionTriggered, TouchLocation iTouchId, int iTouchIndex);
        public abstract void MouseUp(Vector2 screenPoint, Vector2 worldPoint, TouchLocation iTouchId, int iTouchIndex);
        public abstract void MouseMove(Vector2 screenPoint, Vector2 worldPoint, TouchLocation iTouchId, int iTouchIndex);

        public abstract itlAiActor AddAiActor(int iType, itlPhysicsLevel pLevel);
        public abstract void AiUpdate();
        public abstract void MessageActor(ref List<Body> lBodies, int iNumBodies, float[] pParams, int iNumParams, itlPhysicsLevel pLevel);
        public abstract Boolean IsActorDead(itlPhysicsLevel pLevel, Body pBody, Shape pShape);

        public abstract void ShowScreen(int iScreenIndex, int numParams, Single[] pActionParams, int numIntParams, UInt32[] pIntActionParams);
        public abstract void CustomAction(int numFloatParams, Single[] pActionParams, int numIntParams, UInt32[] pIntActionParams, Body pSensorBody, Body pOtherBody, Contact pPoint);
        public abstract void EndLevel(uint nextLevel, Boolean resetVars, uint sActionBodyName, itlPhysicsLevel pLevel);

        /// <summary>
        /// Empties the view, then fills it in three layers: the view's common back elements, the
        /// layout read from the archive entry named by iConfigFilename, and the view's common front
        /// elements. A name of 0 only releases the layout. Returns true when a layout was read; a
        /// name missing from the archive leaves the view with its common elements only.
        /// </summary>
        public virtual Boolean LoadHudView(itrHudView pHudView, uint iConfigFilename)
        {
            bool bLoaded = false;

            // The views reset their element references and loaded flags here.
            pHudView.ClearObjects();
            pHudView.PushCommonElementsBack();

            if (iConfigFilename != 0)
            {
                elvevioInputStream pStream = elvevioInputStream.createInstance(iConfigFilename, EngineManager.Instance.g_szPakFile);
                if (pStream != null)
                {
                    uint iSize = (uint)pStream.size();
                    FileIO pFile = FileIO.createInstance(iSize, pStream.transferBuffer());
                    pStream.close();

                    // The one-argument overload is the one the views override.
                    pHudView.LoadData(pFile);
                    FileIO.close(pFile);
                    bLoaded = true;
                }
            }

            pHudView.PushCommonElementsFront();
            return bLoaded;
        }

        /// <summary>
        /// Lets the physics step again and fades the music back in.
        /// </summary>
        public virtual void ResumePhysics()
        {
            PhysicsView.getInstance().togglePause(false, true);
        }

        /// <summary>
        /// Stops the physics step and fades the music out.
        /// </summary>
        public virtual void PausePhysics()
        {
            PhysicsView.getInstance().togglePause(true, true);
        }

        public abstract Boolean canUpdateAiWhenPaused();
        public abstract int getSkippedUnloadTexture();
        public abstract Boolean getPaused();
        public abstract Boolean useGlobalMusic();

        public abstract void soundMenuBack();
        public abstract void soundMenuForward();
        public abstract void soundMenuBack2();
        public abstract void soundContact(float fContactForce, Shape pShape1, Shape pShape2);

        public abstract void onDeviceButtonBack();
        public abstract void onPurchasesDisabled();
        public abstract void onUnknownError(int iUnknownErrorCode);

        /// <summary>
        /// True when a and b are no more than fEpsilon apart.
        /// </summary>
        public static bool AlmostEquals(float a, float b, float fEpsilon)
        {
            return Math.Abs(a - b) <= fEpsilon;
        }
    }
}
