/*
 * Describes what a camera should track: a fixed point, a physics body's world centre, or an AI
 * actor's position, each with a view offset, a zoom target and a speed. Each variant is built
 * through its own createInstance, which reads fields from a level file when one is given.
 * Subclasses read the base fields first and then an int index that the level turns into their
 * target. The camera reads GetPosition, GetOffset, ZoomTarget and CameraSpeed from its current
 * target on every update.
 */
namespace Implode
{
   using Box2D.XNA;
   using Microsoft.Xna.Framework;

   public class itlDefaultCamFollow : ELVEVIO.elvevioRefObject
   {
      /// <summary>
      /// Tells which of the three follow variants an instance is without a type test; each class
      /// returns its own value from GetType.
      /// </summary>
      public enum FollowType
      {
         CAMERA_TYPE_DEFAULT,    /// iDefaultCamFollow
         CAMERA_TYPE_PHYS_BODY,  /// iBodyCamFollow
         CAMERA_TYPE_ACTOR       /// iAiActor
      };

      protected Vector2 m_vPosition;
      protected Vector2 m_vOffset;           /// camera offset from target
      protected float   m_fZoomTarget;
      protected float   m_fCameraSpeed;      /// camera speed from position to target

      /// ZoomTarget
      public float ZoomTarget
      {
         get { return m_fZoomTarget; }
         set { m_fZoomTarget = value; }
      }

      /// CameraSpeed
      public float CameraSpeed
      {
         get { return m_fCameraSpeed; }
         set { m_fCameraSpeed = value; }
      }

      /// position
      public Vector2 Position
      {
         get { return m_vPosition; }
         set { m_vPosition = value; }
      }

      /// offset
      public Vector2 Offset
      {
         get { return m_vOffset; }
         set { m_vOffset = value; }
      }

      /// <summary>
      /// Takes a reference for the creator through incRef, so the object starts with a count of
      /// one; the camera adds a reference when it stores a target and releases one when it
      /// switches.
      /// </summary>
      protected itlDefaultCamFollow()
      {
         incRef();
         m_vPosition        = new Vector2(0f, 0f);
         m_vOffset          = new Vector2(0f, 0f);
         m_fZoomTarget      = 1f;
         // The camera's smoothPan divides the remaining distance by this speed, so 4 closes a
         // quarter of the gap per update: target 10 and current 2 give 2 + 8 / 4 = 4.
         m_fCameraSpeed     = 4f;
      }

      /// createInstance
      public static itlDefaultCamFollow createInstance(FileIO pFile, itlPhysicsLevel pLevel)
      {
         ///! create instance
         itlDefaultCamFollow pInstance = new itlDefaultCamFollow();

         if (pInstance == null)
            ///! return NULL
            return null;

         // With no file, the defaults set by the constructor stay in place.
         if (pFile != null)
         {
            pInstance.Load(pFile, pLevel);
         }

         return pInstance;
      }

      /// <summary>
      /// Has the same name as object.GetType, so it hides that method when called through these
      /// types.
      /// </summary>
      public virtual FollowType   GetType()
      {
         return FollowType.CAMERA_TYPE_DEFAULT;
      }

      public virtual Vector2 GetPosition()
      {
         return m_vPosition;
      }

      public virtual Vector2 GetOffset()
      {
         return m_vOffset;
      }

      ///
      public virtual void Load(FileIO pFile, itlPhysicsLevel pLevel)
      {
         // Reads six floats in a fixed order: position X and Y, offset X and Y, zoom target, then
         // camera speed; subclasses read their extra fields after these.
         m_vPosition.X      = pFile.readFloat();
         m_vPosition.Y      = pFile.readFloat();
         m_vOffset.X       = pFile.readFloat();
         m_vOffset.Y       = pFile.readFloat();
         m_fZoomTarget     = pFile.readFloat();
         m_fCameraSpeed    = pFile.readFloat();
      }
   };

   public class itlBodyCamFollow : itlDefaultCamFollow
   {
      private Body m_pBody; // follow target

      /// body
      public Body Body
      {
         get { return m_pBody; }
         set { m_pBody = value; }
      }

      protected itlBodyCamFollow()
      {
         m_pBody = null;
      }

      /// createInstance
      public new static itlBodyCamFollow createInstance(FileIO pFile, itlPhysicsLevel pLevel)
      {
         ///! create instance
         itlBodyCamFollow pInstance = new itlBodyCamFollow();

         if (pInstance == null)
            ///! return NULL
            return null;

         if (pFile != null)
         {
            pInstance.Load(pFile, pLevel);
         }

         return pInstance;
      }
      
      public override FollowType GetType()
      {
         return FollowType.CAMERA_TYPE_PHYS_BODY;
      }

      /// <summary>
      /// Ignores the stored position and tracks the body's world centre, falling back to the origin
      /// when no body is set.
      /// </summary>
      public override Vector2    GetPosition()
      {
         if (m_pBody != null)
            return m_pBody.GetWorldCenter();
         else
            return new Vector2(0f, 0f);
      }

      public override Vector2 GetOffset()
      {
         return m_vOffset;
      }

      ///
      public override  void Load(FileIO pFile, itlPhysicsLevel pLevel)
      {
         base.Load(pFile, pLevel);
         // The int after the base fields is an index that the level turns into a body; whatever
         // GetBody returns for it is stored as is.
         int referenceIndex = (int)pFile.readInt() ;

         m_pBody = pLevel.GetBody(referenceIndex);
      }
   }

   public class itlActorCamFollow : itlDefaultCamFollow
   {
      private itlAiActor m_pActor; // follow target
      
      /// actor
      public itlAiActor Actor
      {
         get { return m_pActor; }
         set { m_pActor = value; }
      }

      protected itlActorCamFollow()
      {
         m_pActor = null;
      }

      /// createInstance
      public new static itlActorCamFollow createInstance(FileIO pFile, itlPhysicsLevel pLevel)
      {
         ///! create instance
         itlActorCamFollow pInstance = new itlActorCamFollow();

         if (pInstance == null)
            ///! return NULL
            return null;

         if (pFile != null)
         {
            pInstance.Load(pFile, pLevel);
         }

         return pInstance;
      }

      public override FollowType GetType()
      {
         return FollowType.CAMERA_TYPE_ACTOR;
      }

      public override Vector2 GetPosition()
      {
         // Returns the origin when no actor is set.
         if (m_pActor != null)
            return m_pActor.GetPosition();
         else
            return new Vector2(0f, 0f);
      }

      /// <summary>
      /// Adds the actor's own offset to the stored one, so a stored (0, 2) and an actor offset of
      /// (1, 0) give (1, 2); with no actor it returns the origin rather than the stored offset.
      /// </summary>
      public override Vector2 GetOffset()
      {
         if (m_pActor != null)
            return m_vOffset + m_pActor.Offset();
         else
            return new Vector2(0f, 0f);
      }

      ///
      public override void Load(FileIO pFile, itlPhysicsLevel pLevel)
      {
         base.Load(pFile, pLevel);
         int referenceIndex  = (int)pFile.readInt();
         
         // The index is looked up as an actor ID through the level's actor manager.
         m_pActor = pLevel.GetActorManager().GetActorFromID(referenceIndex);
      }
   }
}
