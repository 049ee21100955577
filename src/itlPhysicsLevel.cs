/*
 * Loads one level from a binary FileIO stream and then runs its physics, sensor logic, swipe input
 * and layered rendering each frame. createInstance reads a four-value header, allocates every
 * collection and pooled contact object, then calls Load. Load reads the remaining sections in a
 * fixed order that must match the writer, and finishes with LoadGameData, which reads actors and
 * the follow camera from a second stream keyed by the game-data hash. Step walks the layer list,
 * updating graphic layers and stepping physics at the physics layer's slot. After that it destroys
 * bodies queued by BoundaryViolated and prunes inactive sensor and sound contacts. The depth
 * counter g_fDepthValue is shared by Load and by whatever code calls getDepthValue, so the order
 * of calls decides which depths each object gets.
 */
namespace Implode
{
	using System;
	using System.Collections.Generic;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Box2D.XNA;
    using Microsoft.Xna.Framework.Input.Touch;
    using System.Linq;
    using Microsoft.Xna.Framework.GamerServices;

	using Implode.itlLogic;


	//---------------------------------------------------------------------
	public class itlPhysicsLevel : Level
	{
		/// <summary>
		/// Type byte read for each layer in Load: PHYSICS (0) selects the physics-layer branch, and
		/// any other value is loaded as a graphic layer.
		/// </summary>
		public enum LAYER
		{
			PHYSICS	= 0,
			GRAPHICS,
		};

		public enum eLayerInfo
		{
			MAX_PER_LAYER			= 5000,
			MAX_DEPTH_VALUES		= 10,
		};

		/// <summary>
		/// Each *_COUNT value sizes the matching depth register array below, so changing a count
		/// changes how many getDepthValueDecrement calls Load makes.
		/// </summary>
		public enum eBackDepth 
		{		
			BACK_DEPTH_0	= 0,
			BACK_DEPTH_COUNT		= 1,
		}
		public enum eMiddleDepth 
		{		
			MIDDLE_DEPTH_0	= 0,
			/// <summary>
			/// Load fills all 20 middle registers in one burst when it reaches the halfway body,
			/// and each register is 20 above the previous one.
			/// </summary>
			MIDDLE_DEPTH_COUNT		= 20,
		}
		public enum eFrontDepth 
		{
			FRONT_DEPTH_0	= 0,
			FRONT_DEPTH_COUNT		= 1,
		}
		
		/// <summary>
		/// 35 degrees converted to radians, about 0.611.
		/// </summary>
		const float m_fAngleLimit		= 35.0f * ((float)Math.PI / 180);		// angle limit of the mouse
  
		const float m_fBoxHeight		= 2.0f;									// height of dragging box
		const float m_fBoxHeightQuarter		= 0.5f;									// height of dragging box
		/// <summary>
		/// 0.5 / 2 gives 0.25.
		/// </summary>
		const float m_fBoxHeightEighth		= m_fBoxHeightQuarter / 2.0f;			// height of dragging box
  
		const float m_fMaxForceOnGrappleObject	= 12.0f;							// max force on a grapple object
		const float m_fMaxForceOnPlayer			= 20.0f;							// max force on the player
		const float m_fMaxGrappleLength			= 4.5f;								// max length of grapple
		/// <summary>
		/// Compared with Vector2.Distance between successive swipe positions in swipeMouseMove to
		/// decide whether a midpoint is also sampled.
		/// </summary>
		const float m_fMaxDragDistDiff			= 13.5f;							// max distance drag
		//---------------------------------------------------------------------

		uint											m_iUniqueId;
		/// <summary>
		/// Counter behind getShapeUniqueId, which pre-increments it, so the first id issued is 1;
		/// AddToUniqueShapeToMap raises it to the largest id it sees so new ids stay above loaded
		/// ones.
		/// </summary>
		uint											m_iShapeUniqueId;
		/// <summary>
		/// Snapshot of m_iUniqueId taken right after the physics bodies are loaded;
		/// DeleteFromUniqueBodyMap removes map entries with larger ids but only nulls entries at or
		/// below it.
		/// </summary>
		uint											m_iInitialUniqueId;
		uint											m_iTexturedQuadUniqueId;
		/// <summary>
		/// Read first from the level header; LoadGameData uses it as the key to open the game-data
		/// stream.
		/// </summary>
		uint											m_iGameDataHash;
		uint											m_iConfigFileName;
		/// <summary>
		/// Starts at the value from the header, and getRenderIndex pre-increments it on each call.
		/// </summary>
		int												m_iRenderIndex;

		List< TimedSensorAction >						m_pListOfTimedSensorActionsActive;
		List< itlPhysicsBody >							m_pListOfBodies;
		List< itlPhysicsMaterial >						m_pListOfMaterials;
		List< itlPhysicsSensor >						m_pListOfSensors;
		List< itlPhysicsRegion >						m_pListOfRegions;
		List< itlPhysicsParticleGenerator >				m_pListOfParticleGenerators;
		List< itlSensorContact >						m_pListOfSensorContactsActive;
		List< itlSoundContact >							m_pListOfSoundContactsActive;
		/// <summary>
		/// Bodies queued by BoundaryViolated while the world is stepping; Step destroys them after
		/// the step and then clears the list.
		/// </summary>
		List< Body >									m_pListOfDeletedBodies;
		/// <summary>
		/// Scratch list that RemoveBody reuses for render objects to drop; it is cleared both
		/// before and after use.
		/// </summary>
		List< itlRenderObject >							m_pListOfRenderObjectsToDelete;
		/// <summary>
		/// Groups bodies by their non-zero name; a name may map to several bodies, and name 0 is
		/// never stored.
		/// </summary>
		Dictionary< uint, List< Body > >				m_pMapOfBodiesWithNames;
		Dictionary< uint, List< itlRenderObject > >		m_pMapOfTexturedQuadsWithNames;
		/// <summary>
		/// Scratch list filled by GetShapes at one point and cleared after each use in the swipe
		/// handlers.
		/// </summary>
		List< Fixture >									m_pListOfPressDownShapes;
		/// <summary>
		/// Fixtures with a swipe-through sensor, in the order the current gesture reached them;
		/// m_iLastSwipeShapeIndex points at the last one whose actions have run.
		/// </summary>
		List< Fixture >									m_pListOfSwipeThroughShapes;
		/// <summary>
		/// Unique body id to body; after DeleteFromUniqueBodyMap an id loaded with the level can
		/// stay as a key with a null value.
		/// </summary>
		Dictionary< uint, Body >						m_pMapOfBodiesIds;
		Dictionary< uint, Shape >						m_pMapOfShapesIds;
		Dictionary< uint, itlRenderObject >				m_pMapOfTexturedQuadsIds;
		/// <summary>
		/// Joints keyed by their position in the file's joint section, 0 to count minus 1.
		/// </summary>
		Dictionary< uint, Joint >						m_pMapOfJointIds;
		public List< Variable >							m_variables;
		List< LogicStatement >							m_statements;
		List< itlPhysicsActionTimer >					m_pListOfActionTimers;

		bool											m_bPlayerStatic;
		bool											m_bObjectStatic;
		string											m_sName;

		/// <summary>
		/// All layers in file order: the entry at m_iPhysicsLayerIndex is a physics layer, and the
		/// other entries are graphic layers stored through an object cast, which Step and render
		/// cast back.
		/// </summary>
		public List< itlPhysicsLayer >					m_pLayerList;
		public short									m_iPhysicsLayerIndex;
		List< int >										m_textureList;

		itlCamera										m_pCamera;
		itlDefaultCamFollow								m_pFollowCamera;
		itlAiActorManager								m_pActorManager;
		itlAiMessageDispatcher							m_pMessageDispatcher;
		itlManagerRenderRegion							m_pRenderRegionManager;
		List< AiContact >								m_pActiveAiContacts;

		/// <summary>
		/// -1 means no swipe-through fixture has had its actions run in the current gesture.
		/// </summary>
		int												m_iLastSwipeShapeIndex;
		Vector2											m_vLastMousePos;
		Vector2											m_vSlingshotPos;

		bool											m_bShake;
		float											m_fShakeIntensity;
		float											m_fTimerSpeedMult;

		/// <summary>
		/// Depth counter shared by getDepthValue (adds 1 and returns the old value) and
		/// getDepthValueDecrement (adds 20 and returns the new value).
		/// </summary>
		int												g_fDepthValue;
		bool											m_bGroupUngroupInitialized;
		int												m_fLastToDrawValue;

		/// <summary>
		/// Replaced by the constructor with 0 and then by the value Load reads.
		/// </summary>
		short											m_iSettingsIndex				= -1;
		/// <summary>
		/// Pooled arrays sized by their listeners' limits; createInstance fills each slot with an
		/// object before Load runs, so contact data is written into existing objects.
		/// </summary>
		itlSoundContact[]								m_pListOfSoundContacts			= new itlSoundContact[ itlSoundContactListener.k_maxSoundContacts ];
		itlSensorContact[]								m_pListOfSensorContacts			= new itlSensorContact[ itlSensorContactListener.k_maxSensorContacts ];
		AiContact[]										m_rAiContacts					= new AiContact[ Level.k_maxContactPoints ];
		TimedSensorAction[]								m_pListOfTimedSensorActions		= new TimedSensorAction[ itlSensorContactListener.k_maxSensorContacts ];
		int[]											m_fFrontDepthValue				= new int[ (int)eFrontDepth.FRONT_DEPTH_COUNT ];
		int[]											m_fMiddleDepthValue				= new int[ (int)eMiddleDepth.MIDDLE_DEPTH_COUNT ];
		int[]											m_fBackDepthValue				= new int[ (int)eBackDepth.BACK_DEPTH_COUNT ];
		/// <summary>
		/// Starts as a -90 degree turn about Z; onDeviceOrientationChanged swaps it, and render
		/// multiplies it into the projection.
		/// </summary>
		Matrix											m_rotMatZ						= Matrix.CreateRotationZ( -(float)(Math.PI/2) );

		//---------------------------------------------------------------------

		public List< itlPhysicsSensor > ListOfSensors
		{
			get { return m_pListOfSensors; }
		}

		public List< Variable > ListOfVariables
		{
			get { return m_variables; }
		}

		public List< LogicStatement > ListOfStatements
		{
			get { return m_statements; }
		}

		public List< AiContact > AiContactsActive
		{
			get { return m_pActiveAiContacts; }
		}

		public List< itlPhysicsRegion > ListOfRegions
		{
			get { return m_pListOfRegions; }
		}

		public List< itlPhysicsParticleGenerator > ParticleGenList
		{
			get { return m_pListOfParticleGenerators; }
		}

		/// <summary>
		/// Returns the pooled array itself, so callers that write through it change the level's own
		/// slots.
		/// </summary>
		public itlSensorContact[] ListOfSensorContacts
		{
			get { return m_pListOfSensorContacts; }
		}

		public itlSoundContact[] ListOfSoundContacts
		{
			get { return m_pListOfSoundContacts; }
		}

		public List< itlSensorContact > ListOfSensorContactsActive
		{
			get { return m_pListOfSensorContactsActive; }
		}

		public List< itlSoundContact > ListOfSoundContactsActive
		{
			get { return m_pListOfSoundContactsActive; }
		}

		public TimedSensorAction[] ListOfTimedSensorActions
		{
			get { return m_pListOfTimedSensorActions; }
		}

		public List< TimedSensorAction > ListOfTimedSensorActionsActive
		{
			get { return m_pListOfTimedSensorActionsActive; }
		}

		public List< itlPhysicsBody > ListOfBodies
		{
			get { return m_pListOfBodies; }
		}

		public AiContact[] ListOfAiContacts
		{
			get { return m_rAiContacts; }
		}

		/// <summary>
		/// Reads the last issued id without advancing it, unlike getUniqueId.
		/// </summary>
		public uint UniqueId
		{
			get { return m_iUniqueId; }
		}

		public float TimerSpeedMult
		{
			get { return m_fTimerSpeedMult; }
		}

		public int[] FrontDepthValue
		{
			get { return m_fFrontDepthValue; }
		}

		//
		// constructor
		//
		public itlPhysicsLevel( float width, float height ) : base( width, height )
		{

			m_fWidth					= width;
			m_fHeight					= height;
			g_fDepthValue				= 0;
            m_bGroupUngroupInitialized  = false;

			// initialise all values to null
			m_iGameDataHash				= 0;
			// Collections stay null here and are allocated in createInstance, so any method that
			// touches them needs an instance built through createInstance.
			m_pListOfBodies				= null;
			m_pListOfMaterials			= null;
			m_pListOfSensors			= null;
			m_pListOfRegions            = null;
			m_pListOfSensorContactsActive	= null;
			m_pListOfSoundContactsActive	= null;
			m_pListOfDeletedBodies			= null;
			m_pListOfRenderObjectsToDelete	= null;
            m_pListOfParticleGenerators     = null;
			m_pMapOfBodiesWithNames			= null;
			m_pMapOfTexturedQuadsWithNames	= null;
			m_pMapOfBodiesIds               = null;
			m_pMapOfTexturedQuadsIds		= null;
			m_sName							= null;
			m_pLayerList					= null;
			m_pFollowCamera					= null;
			m_pActorManager                 = null;
			m_pMessageDispatcher            = null;
            m_pRenderRegionManager          = null;
            m_pActiveAiContacts             = null;
            m_pListOfPressDownShapes        = null;
            m_pListOfSwipeThroughShapes     = null;

			// initialise unique
			m_iUniqueId						= 0;
			m_iShapeUniqueId				= 0;
			m_iTexturedQuadUniqueId			= 0;
			m_iInitialUniqueId				= 0;

            m_iLastSwipeShapeIndex          = -1;

			// Overwritten by the value Load reads from the stream.
			m_iSettingsIndex				= 0;
			
			m_bShake						= false;
			m_fShakeIntensity				= 0.0f;

			m_vSlingshotPos					= new Vector2(0.0f, 0.0f);

			m_fTimerSpeedMult				= 1.0f;

			m_iConfigFileName				= 0;
            // Placeholder until createInstance stores the render index from the header.
            m_iRenderIndex					= -1;
            m_variables = null;
            m_statements = null;
		}

		//
		// createInstance
		//
		public static itlPhysicsLevel createInstance( FileIO pFile, itlPhysicsLibrary pLibrary )
		{
			// Header order is game-data hash, render index, width, height; the reads must stay in
			// this order to match the stream.
			uint iGameDataHash = pFile.readInt();
			int  iRenderIndex  = (int)pFile.readInt();
			float width  = pFile.readFloat();
			float height = pFile.readFloat();

			itlPhysicsLevel level = new itlPhysicsLevel( width, height );
			if ( level == null )
			{
				return null;
			}
			
			level.m_iGameDataHash = iGameDataHash;
			level.m_iRenderIndex  = iRenderIndex;

            // 15 is only the starting capacity, and the list grows past it as needed.
            level.m_pListOfRenderObjectsToDelete  = new List<itlRenderObject>( 15 );
			level.m_pListOfDeletedBodies	= new List<Body>( 15 );
            level.m_pListOfPressDownShapes  = new List<Fixture>( 15 );
            level.m_pListOfSwipeThroughShapes  = new List<Fixture>(15);

            level.m_pListOfSensorContactsActive					= new List<itlSensorContact>( );
			level.m_pListOfSoundContactsActive					= new List<itlSoundContact>( );
            level.m_pActiveAiContacts                           = new List<AiContact>( );
            level.m_pListOfTimedSensorActionsActive				= new List< TimedSensorAction >();

			level.m_pListOfSensors								= new List<itlPhysicsSensor>( );
			level.m_pListOfMaterials							= new List<itlPhysicsMaterial>();
			level.m_pListOfRegions								= new List<itlPhysicsRegion>();
			level.m_pMapOfBodiesWithNames						= new Dictionary<uint, List<Body>>( );
			level.m_pMapOfTexturedQuadsWithNames				= new Dictionary<uint, List<itlRenderObject>>( );
			level.m_pCamera										= itlCamera.createInstance( );
			level.m_pActorManager								= itlAiActorManager.createInstance( );
            level.m_pMessageDispatcher                          = itlAiMessageDispatcher.createInstance( );
            level.m_pMapOfBodiesIds								= new Dictionary < uint, Body >( );
			level.m_pMapOfTexturedQuadsIds						= new Dictionary < uint, itlRenderObject >( );
            level.m_pMapOfShapesIds                             = new Dictionary< uint, Shape >( );
            level.m_pMapOfJointIds                              = new Dictionary< uint, Joint >( );
    
            level.m_textureList                                 = new List< int > ();
            level.m_pListOfActionTimers                         = new List< itlPhysicsActionTimer >( );

			// Every pool slot gets a fresh object with null fixtures, so code that records
			// contacts finds a non-null entry at each index.
			for( int i = 0; i < itlSoundContactListener.k_maxSoundContacts; ++i )
			{
				level.ListOfSoundContacts[ i ]	= new itlSoundContact( null, null );
			}

			for( int i = 0; i < itlSensorContactListener.k_maxSensorContacts; ++i )
			{
				level.ListOfSensorContacts[ i ]	= new itlSensorContact( null, null );
				level.ListOfTimedSensorActions[ i ]	= new TimedSensorAction( );
			}
        
            for( int i = 0; i < itlPhysicsLevel.k_maxContactPoints; ++i )
            {
                level.ListOfAiContacts[i] = new AiContact();
            }
        
            // Load adds into the lists allocated above, so it must run after them.
            level.Load( pFile, pLibrary );
            
			return level;
		}

		//
		// Load
		//
		void Load( FileIO pFile, itlPhysicsLibrary pLibrary )
		{
			// Level name, config file id and settings index come first, then the gravity pair
			// applied to the base world.
			m_sName					= pFile.readString( false );
			m_iConfigFileName		= pFile.readInt();
			m_iSettingsIndex		= (short)pFile.readShort();			
			
			float gx				= pFile.readFloat();
			float gy				= pFile.readFloat();

			// Gravity is set on the world before any body is created, so bodies loaded later use
			// it from their first step.
			m_world.Gravity			= new Vector2( gx, gy );

            // read in action timers
            int numTimers = pFile.readShort();
            itlPhysicsActionTimer timer;
            // Timers, variables and statements are read as short counts followed by that many
            // records.
            for ( short j = 0; j < numTimers; j++ )
            {
                timer = itlPhysicsActionTimer.createInstance( pFile );
                m_pListOfActionTimers.Add( timer );
            }
        
            short iVariableCount = (short)pFile.readShort();
            
            m_variables = new List< Variable >();
            Variable variable;
            // Counts down from the total but appends, so the list keeps file order: with 3
            // variables the first record read lands at index 0.
            for ( short j = iVariableCount; j > 0; j-- )
			{
                variable = Variable.createInstance( pFile );
                m_variables.Add( variable );
			}
      
            // read in statements
            short iStatementGroupCount = (short)pFile.readShort();
            // create new list of statements
            m_statements = new List< LogicStatement >();
            // read in statement one by one
            LogicStatement statement;
            for ( short j = iStatementGroupCount; j > 0; j-- )
			{
				statement = LogicStatement.createInstance( pFile );
                m_statements.Add( statement );
			} 

			// read in all the sensors
			int iSensorCount		= pFile.readShort();
			itlPhysicsSensor sensor = null;

			// Each sensor's Index is its position in m_pListOfSensors, which is the value shape
			// data stores in SensorList and statements return from buildActionList.
			for( int i = 0; i < iSensorCount; ++i )
			{
                sensor = itlPhysicsSensor.createInstance( pFile );
				sensor.Index = i;

                m_pListOfSensors.Add( sensor );
			}

			// read in all the materials
			int iMaterialCount			= pFile.readShort();
			itlPhysicsMaterial material	= null;

			for( int i = 0; i < iMaterialCount; ++i )
			{
				material = itlPhysicsMaterial.createInstance( pFile );
                m_pListOfMaterials.Add( material );
			}


			// read in all the regions
			int iRegionCount = pFile.readShort();
			itlPhysicsRegion region = null;

			for( int i = 0; i < iRegionCount; ++i )
			{
				region = itlPhysicsRegion.createInstance( pFile );
                m_pListOfRegions.Add( region );
			}

			// A music id of -1 is loaded only when the game manager reports that global music is
			// off; any other id is always loaded.
			int iMusicId = (int)pFile.readInt();
			if( iMusicId != -1 || !EngineManager.Instance.GetGameManager().useGlobalMusic() )
			{
				EngineManager.Instance.GetAudioManager().LoadMusic( iMusicId );
			}
			// Ensures the deferred-removal queue starts empty before bodies are created.
			m_pListOfDeletedBodies.Clear( );

			// Read as a signed byte, so a stored value above 127 becomes negative and no layers
			// are read.
			sbyte iLayerCount   = (sbyte)pFile.readByte();
			m_pLayerList        = new List<itlPhysicsLayer>( iLayerCount );

			for( sbyte j = 0; j < iLayerCount; ++j )
			{
                LAYER eLayer           = (LAYER)pFile.readByte();
				
				if( ( LAYER.PHYSICS ) == eLayer )
				{
                    // FRONT_DEPTH_COUNT is 1, so only slot 0 is set here and the loop below does
                    // not run; with the counter at 0 the front register becomes 20.
                    m_fFrontDepthValue[(int)(eFrontDepth.FRONT_DEPTH_0 + 0)] = getDepthValueDecrement();
                    for (sbyte i = 1; i < (int)eFrontDepth.FRONT_DEPTH_COUNT; i++)
                    {
                        m_fFrontDepthValue[(int)(eFrontDepth.FRONT_DEPTH_0 + i)] = getDepthValueDecrement();
                    }
					// Records which layer slot holds the physics layer; Step, render and
					// RemoveBody all index m_pLayerList with it.
					m_iPhysicsLayerIndex					= j;

					short iShapeCount						= (short)pFile.readShort();
					m_pListOfBodies							= new List<itlPhysicsBody>();

					// With an odd count the second half is the larger one: 7 bodies gives 7 / 2 =
					// 3, so bodies 0 to 2 come before the middle registers are filled and bodies 3
					// to 6 after.
					for( short i = 0; i < iShapeCount; ++i )
					{
						// 1st half of objects using Front depth register, 2nd half using Middle depth register
						if( i == iShapeCount / 2 )
						{
							// All 20 middle registers are taken in one run just before body
							// iShapeCount/2 is created; with no bodies this never happens and the
							// registers stay 0.
							for (sbyte k = 0; k < (int)eMiddleDepth.MIDDLE_DEPTH_COUNT; k++)
							{
								m_fMiddleDepthValue[(int)(eMiddleDepth.MIDDLE_DEPTH_0 + k)] = getDepthValueDecrement();
							}
						}

						// A body that fails to load is skipped, so list positions can differ from
						// positions in the file.
						itlPhysicsBody body = itlPhysicsBody.createInstance( pFile, this, pLibrary );
						if ( body != null )
						{
							m_pListOfBodies.Add( body );
						}
					}

					// Back Depth register
					for (sbyte k = 0; k < (int)eBackDepth.BACK_DEPTH_COUNT; k++)
					{
						// Taken after every body is created, so the back register is above every
						// value issued while the bodies loaded.
						m_fBackDepthValue[(int)(eBackDepth.BACK_DEPTH_0 + k)] = getDepthValueDecrement();
					}

                    m_iInitialUniqueId          = m_iUniqueId;  // any id greater than this will come from user interactions ( swipe attach - spawn object)


					// The count variable is reused for the joint section, which follows the bodies
					// because joints refer to bodies already created.
					iShapeCount					= (short)pFile.readShort();
					for( short i = 0; i < iShapeCount; ++i )
					{
						Joint joint				= itlPhysicsJoint.load( pFile, this );
                        m_pMapOfJointIds[ (uint)i ]    = joint;
					}

                    // Particle generator count and records come next, then the physics layer
                    // record itself.
                    iShapeCount                 = (short)pFile.readShort();
                    m_pListOfParticleGenerators = new List< itlPhysicsParticleGenerator >();

					for( short i = 0; i < iShapeCount; ++i )
					{                    
                        itlPhysicsParticleGenerator gen = itlPhysicsParticleGenerator.createInstance( pFile, this, pLibrary );
                        m_pListOfParticleGenerators.Add( gen );
					}
					

					itlPhysicsLayer pNewLayer   = itlPhysicsLayer.createInstance( pFile, this );
					if( pNewLayer != null )
					{
						m_pLayerList.Add( pNewLayer );
					}

					// True when every earlier layer was added; a graphic layer that directly
					// follows the physics slot replaces this value at the other branch.
					if( j == m_pLayerList.Count - 1 )
					{
						m_fLastToDrawValue		= getDepthValue();
					}
				}
				else
				{
					// Passes its slot index j so the graphic layer knows its own position.
					itlGraphicLayer pNewLayer = itlGraphicLayer.createInstance( pFile, j, this );
					if( pNewLayer != null )
					{
						m_pLayerList.Add( (itlPhysicsLayer)(object)pNewLayer );
					}

					// Only the layer right after the physics slot takes the last-to-draw depth.
					if( m_iPhysicsLayerIndex + 1 == j )
					{
						m_fLastToDrawValue		= getDepthValue();
					}
				}
			}

            // Render regions are read after all layers, then linked, and then set up against the
            // physics layer index.
            m_pRenderRegionManager  = itlManagerRenderRegion.createInstance( pFile );
            m_pRenderRegionManager.LinkRegions();

            m_pRenderRegionManager.SetupOptimizeRendering(this, m_iPhysicsLayerIndex);
     
			// On a checkpoint reload the texture and sound sections are not read; nothing else is
			// read from pFile afterwards, so skipping them leaves the rest of the load unaffected.
			if( !EngineManager.Instance.g_bReloadCheckpoint )
			{
				m_textureList.Clear();

				int iTextureCount = pFile.readShort();

				for( int i = 0; i < iTextureCount; ++i )
				{
					m_textureList.Add( (int)pFile.readInt() );
				}

				// Sorting and then keeping first occurrences removes duplicate ids: [7, 3, 7]
				// becomes [3, 7, 7] and then [3, 7].
				m_textureList.Sort();
				List< int > textureSetList	= new List<int>();

				int iTexturesCount		= m_textureList.Count;
				for( int i = 0; i < iTexturesCount; ++i )
				{
					int iTextureId			= m_textureList[ i ];
					if( !textureSetList.Contains( iTextureId ) )
					{
						textureSetList.Add( iTextureId );
					}
				}


				EngineManager.Instance.GetSpriteLibrary().loadTextures( textureSetList );

                int iSoundCount = pFile.readShort();

                // A count of zero skips LoadSounds entirely.
                if( iSoundCount != 0 )
                {
                    List< short > soundList = new List<short>( iSoundCount );
				    for( int i = 0; i < iSoundCount; ++i )
				    {
					    soundList.Add( (short)pFile.readShort() );
				    }

				    EngineManager.Instance.GetAudioManager().LoadSounds( soundList );
				    
                    itlUtil.SAFE_DELETE( soundList );
                    soundList = null;
                }
            }

			// Game data comes from a separate stream, so it is read even on a checkpoint reload.
			LoadGameData();
		}

		//
		// LoadGameData
		//
		void LoadGameData()
		{
			// If the stream cannot be opened, no actors are loaded, m_pFollowCamera stays as it
			// was, and m_pCamera is not initialised.
			ELVEVIO.elvevioInputStream pStream		= ELVEVIO.elvevioInputStream.createInstance( m_iGameDataHash, EngineManager.Instance.g_szPakFile );
			if( pStream != null )
			{
				uint iSize					= (uint)pStream.size();
				byte[] pBuffer				= pStream.transferBuffer();
				FileIO pGameData			= FileIO.createInstance( iSize, pBuffer );

				if( pGameData != null )
				{
					// Actor data comes first in this stream, and the camera type byte follows it.
					m_pActorManager.Load( pGameData, this );

					itlDefaultCamFollow.FollowType eFollowType	= (itlDefaultCamFollow.FollowType)pGameData.readByte();

					// Drops the reference held on any previous follow camera before a new one is
					// created.
					if( itlUtil.SAFE_RELEASE_REF( m_pFollowCamera ) )
					{
						m_pFollowCamera		= null;
					}

					// Unknown type values fall back to the default follow camera, the same as
					// CAMERA_TYPE_DEFAULT.
					switch( eFollowType )
					{
						case itlDefaultCamFollow.FollowType.CAMERA_TYPE_DEFAULT:
							m_pFollowCamera	= itlDefaultCamFollow.createInstance( pGameData, this );
							break;
						case itlDefaultCamFollow.FollowType.CAMERA_TYPE_PHYS_BODY:
							m_pFollowCamera	= itlBodyCamFollow.createInstance( pGameData, this );
							break;
						case itlDefaultCamFollow.FollowType.CAMERA_TYPE_ACTOR:
							m_pFollowCamera	= itlActorCamFollow.createInstance( pGameData, this );
							break;
						default:
							m_pFollowCamera	= itlDefaultCamFollow.createInstance( pGameData, this );
							break;
					}

					// The camera gets the level size in world units, the screen size in pixels,
					// the follow target and the physics time step.
					m_pCamera.init( new Vector2( m_fWidth, m_fHeight ),
									new Vector2( MainApp.getInstance.getScreenWidth(), MainApp.getInstance.getScreenHeight() ),
									m_pFollowCamera, PhysicsView.getInstance().TargetTimeStepMS );

					FileIO.close( pGameData );
				}
			}
		}

		public short getSettingsIndex()
		{
			return m_iSettingsIndex;
		}

        public override itlPhysicsMaterial getMaterial( int iIndex )
		{
			// Out-of-range indices, negative ones included, give null rather than throwing.
			if( iIndex < 0 || iIndex >= m_pListOfMaterials.Count )
			{
				return null;
			}

			return m_pListOfMaterials[ iIndex ];
		}

        public override itlPhysicsSensor getSensor( int iIndex )
		{
			if( iIndex < 0 || iIndex >= m_pListOfSensors.Count )
			{
				return null;
			}

			return m_pListOfSensors[ iIndex ];
		}

        /// <summary>
        /// Linear scan of m_pListOfBodies comparing the name in each body's user data; the first
        /// match wins, and the name map is not consulted.
        /// </summary>
        public Body getSensorBody( uint iName )
        {
             int iCount		= m_pListOfBodies.Count;
            Body body      = null;
            itlPhysicsBodyData bodyData = null;

			for( int i = 0; i < iCount; ++i )
			{
                body        = m_pListOfBodies[i].Body;
                
                if (body != null )
                {
                    bodyData    = (itlPhysicsBodyData)body.GetUserData();
                    if (bodyData != null && bodyData.Name == iName )
                    {
                        return body;
                    }
                }
            }

            return null;
        }

         public int getMaterialCount()
        {
            return m_pListOfMaterials.Count;
        }

		public int getSensorCount()
		{
			return m_pListOfSensors.Count;
		}

		/// <summary>
		/// Counts iIndex down once per entry, so it returns the Body at position iIndex: for 2 it
		/// reaches 0 at i = 2. A negative or too-large index, or a null entry, gives null.
		/// </summary>
		public Body GetBody( int iIndex )
		{
			int iCount			= m_pListOfBodies.Count;

			for( int i = 0; i < iCount; ++i )
			{
				if( iIndex-- == 0 )
				{
					if( m_pListOfBodies[ i ] != null )
					{
						return m_pListOfBodies[ i ].Body;
					}
				}
			}

			return null;
		}

        /// <summary>
        /// Same countdown as GetBody but returns the list entry itself, which may be null.
        /// </summary>
        public itlPhysicsBody GetPhysicsBody(int iIndex)
        {
            int iCount = m_pListOfBodies.Count;

            for (int i = 0; i < iCount; ++i)
            {
                if (iIndex-- == 0)
                {
                    return m_pListOfBodies[i];
                }
            }

            return null;
        }

		/// <summary>
		/// Appends to pList every distinct body whose fixtures overlap queryBounds, reading at most
		/// 10 fixtures; bodies already in pList are not added again.
		/// </summary>
		public void getBodies( AABB queryBounds, ref List< Body > pList )
		{
			Body found						= null;		// Box2D body
			bool bAdd						= false;	// set when the body is already in the list
			int count						= 0;		// list size
			int maxShapes				    = 10;		// temp max size of shapes pList
			int collisions				    = 0;		// number of temp shapes

			// fill the temp list of shapes
			m_world.QueryAABB( delegate( Fixture fixture )
			{ 
				// Returning false ends the world query, so fixtures past the tenth are never seen.
				if ( collisions < maxShapes )
				{
					m_tempShapeList[ collisions ] = fixture;
					collisions++;
					return true;
				}
				return false;
			}, ref queryBounds );

			if ( collisions > 0 )
			{
				found = null;
				bAdd = false;
				count = 0;

				// find the body of each shape found
				for ( int i = 0; i < collisions; ++i )
				{
					if ( m_tempShapeList[ i ] != null )
					{
						found = m_tempShapeList[ i ].GetBody();

						if ( found != null )
						{
							// reset the flag
							bAdd = false;
							// get the current list size
							count = pList.Count;

							// find if it is alocated in the list
							for ( int j = 0; j < count; ++j )
							{
								// found, do not add it
								if ( pList[ j ] == found )
								{
									bAdd = true;
									break;
								}
							}

							// not there, add it
							if ( !bAdd )
							{
								pList.Add( found );
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Appends to pObjects without clearing it; name 0 or an unknown name adds nothing.
		/// </summary>
		public void GetGraphicObjects( uint name, ref List< itlRenderObject > pObjects )
		{
			if( ( 0 != name ) && m_pMapOfTexturedQuadsWithNames.ContainsKey( name ) )
			{ 
				List< itlRenderObject > pTemp		= m_pMapOfTexturedQuadsWithNames[ name ];
				
				
				int size	= pTemp.Count;
				for( int i = 0; i < size; ++i )
				{
					itlRenderObject tq		= pTemp[ i ];
					pObjects.Add( tq );
				}
			}
		}

        /// <summary>
        /// Returns the head of the world's body list, which callers walk with GetNext.
        /// </summary>
        public Body GetListOfBodies( ) { return m_world.GetBodyList(); }

		/// <summary>
		/// Appends to pBodies without clearing it; name 0 or an unknown name adds nothing.
		/// </summary>
		public void GetPhysicsBodies( uint name, ref List< Body > pBodies )
		{
			if( ( 0 != name ) && m_pMapOfBodiesWithNames.ContainsKey( name ) )
			{ 
				List< Body >	pTemp	= m_pMapOfBodiesWithNames[ name ];
				int size	            = pTemp.Count;

				for( int i = 0; i < size; ++i )
				{
					Body body		= pTemp[ i ];
					pBodies.Add( body );
				}
			}
		}

        public Variable GetVariable( uint name )
		{
            int iSize = m_variables.Count;
            // Searches from the end, so when two variables share a name the one loaded last is
            // returned.
            for ( int i = iSize - 1; i >= 0; i-- )
            {
                if ( name == m_variables[i].Name )
                {
                    return m_variables[i];
                }
            }
      
			return null;
		}

        public itlManagerRenderRegion GetRenderRegionManager()
        {
     
            return m_pRenderRegionManager;
		}

        public itlCamera GetCamera( )
        {
            return m_pCamera;
		}
        
        public itlDefaultCamFollow GetFollowCamera()
        {
            return m_pFollowCamera;
        }

        public itlAiActorManager GetActorManager()
        {
            return m_pActorManager;
        }

        public itlAiMessageDispatcher GetMessageDispatcher()
        {
            return m_pMessageDispatcher;
		}

		/// <summary>
		/// A particle's body is not in m_pListOfBodies, so it is matched through the generators and
		/// resolves to its generator's PhysBody.
		/// </summary>
		public itlPhysicsBody GetPhysicsBody( Body body )
		{
			// check normal bodies first
			int size		= m_pListOfBodies.Count;
			itlPhysicsBody pBody		= null;
			for( int i = 0; i < size; ++i )
			{
				pBody		= m_pListOfBodies[ i ];
				if( ( pBody != null ) && ( pBody.Body == body ) )
				{
					return pBody;
				}
			}

			// check sprays
			itlPhysicsParticleGenerator pPGen = null;
			int particleGenCount		= m_pListOfParticleGenerators.Count;
			int iSize			        = 0;
            List<itlPhysicsParticleData> pList            = null;

			for( int i = 0; i < particleGenCount; ++i )
			{
				pPGen	= m_pListOfParticleGenerators[ i ];
				if( pPGen != null )
				{
					pList		= pPGen.Particles;
					iSize		= pList.Count;

					itlPhysicsParticleData particle;
					for( int b = 0; b < iSize; ++b )
					{
						particle	= pList[ b ];

						if( particle.Body == body )
						{
							return pPGen.PhysBody;
						}
					}
				}
			}

			return null;
		}

        public uint getConfigFilename()
		{
			return m_iConfigFileName;
		}

        public int getRenderIndex()
		{
			// Pre-increment: with a header value of 5 the first call returns 6.
			return ++m_iRenderIndex;
        }

        public uint getUniqueId()
		{
			// Pre-increment, so ids start at 1 unless AddToUniqueBodyToMap has raised the counter.
			return ++m_iUniqueId;
		}

        public uint getShapeUniqueId()
		{
			return ++m_iShapeUniqueId;
		}

		public uint getTexturedQuadUniqueId()
		{
			return ++m_iTexturedQuadUniqueId;
		}

		public int getDepthValue()
		{
			// Post-increment: returns the current value and then adds 1, so 40 is returned and the
			// counter becomes 41.
			return g_fDepthValue++;
		}

		public int getDepthValueDecrement()
		{
			// Adds 20 and returns the new value, so from 0 it returns 20.
			g_fDepthValue += 20;
			return g_fDepthValue;
		}

		public void skipDepthValue( int skip )
		{
			g_fDepthValue += skip;
		}

		public float getWidth()
		{
			return m_fWidth;
		}

		public float getHeight()
		{
			return m_fHeight;
		}

		public int getPhysicsLayerIndex()
		{
			return m_iPhysicsLayerIndex;
		}

		public Vector2 getSlingshotStartPos()
		{
			return m_vSlingshotPos;
		}

        public void setSlingshotStartPos()
		{
			// Copies the mouse-down position of the touch slot currently in m_iCurTouch.
			m_vSlingshotPos = new Vector2(m_vMouseDownPos[m_iCurTouch].X, m_vMouseDownPos[ m_iCurTouch].Y);
		}

        public Vector2 getMouseUpPos()
		{
			return m_vMouseUpPos[ m_iCurTouch];
		}

		public itlPhysicsActionTimer getActionTimer( uint iName )
		{
            int iSize = m_pListOfActionTimers.Count;

			// Linear search by name; the first timer with that name is returned, or null.
			for( int i = 0; i < iSize; ++i )
			{
                if( m_pListOfActionTimers[ i ].Name == iName )
				{
                    return m_pListOfActionTimers[ i ];
				}
			}

			return null;
		}

		public void Step( itlSettings settings, float fCameraX, float fCameraY )
		{
			// Layers are handled in list order so graphic layers before the physics slot update
			// first; physics is stepped at the physics slot, after RenderBehindPhysics.
			if( 0 < m_pLayerList.Count )
			{
				itlGraphicLayer pLayer			= null;
				int iCount			        = m_pLayerList.Count;

				for( int i = 0; i < iCount; ++i )
				{
					if( ( i != m_iPhysicsLayerIndex ) && ( m_pLayerList[ i ] != null ) )
					{
						pLayer		= (itlGraphicLayer)(object)m_pLayerList[ i ];
                        pLayer.update( m_pCamera.m_viewCenter, EngineManager.Instance.GetGameManager().getPaused() );
					}
					else
					{
						EngineManager.Instance.GetGameManager().RenderBehindPhysics();
                    
                        stepPhysics( settings );
					}
				}
			}
			else
			{
				// With no layers there is nothing to interleave, so physics steps directly.
				stepPhysics( settings );
			}

			// remove bodies that are deleted during physics stepping to prevent PHYSICS errors
			int iSize					= m_pListOfDeletedBodies.Count;
			for( int i = 0; i < iSize; ++i )
			{
				// Destroying here, after the step, keeps bodies flagged by BoundaryViolated alive
				// until the world has finished stepping.
				RemoveBody( m_pListOfDeletedBodies[ i ] );
			}

			m_pListOfDeletedBodies.Clear();

			// check to remove all contacts that are no longer active
			int c = 0;
			// c only advances on a kept entry, because Remove shifts the next entry into slot c:
			// [A active, B inactive, C active] keeps A, removes B, then checks C at index 1.
			while( c < m_pListOfSensorContactsActive.Count )
			{
				itlSensorContact sc = m_pListOfSensorContactsActive[ c ];

				if( ( sc != null ) && ( sc.Active ) )
				{
					c++;
				}
				else
				{
					m_pListOfSensorContactsActive.Remove( sc );
				}
			}

			c = 0;
            while( c < m_pListOfSoundContactsActive.Count )
			{
				itlSoundContact sc = m_pListOfSoundContactsActive[ c ];

                if( ( sc != null ) && ( sc.Active ) )
				{
					c++;
				}
				else
				{
					m_pListOfSoundContactsActive.Remove( sc );
				}
			}
		}

		void stepPhysics( itlSettings settings )
		{
			// The base step runs before any game logic, so the updates below see post-step
			// contacts and positions.
			base.Step( settings );
            m_bGroupUngroupInitialized = false;

			if( !settings.Pause )
            {
                // Order matters: timed actions fire first, then contact states, generators,
                // actors, delayed messages and action timers, and last the per-touch press input.
                updateTimedSensorActions( );

				updateSensorContacts( );

                int size    = m_pListOfParticleGenerators.Count;
                for( int i = 0; i < size; ++i )
                {
                    m_pListOfParticleGenerators[ i ].Update( );
                }

                m_pActorManager.Update( );

                m_pMessageDispatcher.DispatchDelayedMessages( this );

				updateActionTimers( );

                // Four touch slots; m_iCurTouch is set so actions run for this slot read that
                // slot's positions. Press-down is checked before press-up, and a flag is cleared
                // only when RunStatementsActions returns true, otherwise it is retried next step.
                for( int iContact = 0; iContact < 4; ++iContact )
				{
                    m_iCurTouch = iContact;

                    if( ( m_bKeyDownOnSensor[ iContact ] ) && ( m_pSelectedShapePressDown[ iContact ] != null ) )
					{
                        if( itlPhysicsSensor.RunStatementsActions( m_pSelectedShapePressDown[ iContact ], null, itlPhysicsSensor.InputType.INPUT_PRESS_DOWN, this, 0 ) )
						{
                            m_bKeyDownOnSensor[ iContact ] = false;
						}
					}
					else if( ( m_bKeyUpOnSensor[ iContact ] ) && ( m_pSelectedShapePressUp[ iContact ] != null ) )
					{
                        if( itlPhysicsSensor.RunStatementsActions( m_pSelectedShapePressUp[ iContact ], null, itlPhysicsSensor.InputType.INPUT_PRESS_UP, this, 0 ) )
						{
                            m_bKeyUpOnSensor[ iContact ] = false;
						}
					}
				}
			}
            else if (EngineManager.Instance.GetGameManager().canUpdateAiWhenPaused())
            {
                m_pActorManager.Update();
                m_pMessageDispatcher.DispatchDelayedMessages(this);
            }

			// The physics layer is updated on every call, paused or not.
			m_pLayerList[ m_iPhysicsLayerIndex ].update( m_pCamera.m_viewCenter, EngineManager.Instance.GetGameManager().getPaused() );
		}

		public void RefilterShape( Fixture pShape )
		{
		}

		/// <summary>
		/// Name 0 and bodies without user data are skipped; calling twice with the same body adds
		/// it twice to its name's list.
		/// </summary>
		public void AddToMap( Body pBody )
		{
			if( null != pBody.GetUserData() )
			{
				uint iName	= ( (itlPhysicsBodyData)pBody.GetUserData() ).Name;
				if( 0 != iName )
				{
					if( m_pMapOfBodiesWithNames.ContainsKey( iName ) )
					{
						m_pMapOfBodiesWithNames[ iName ].Add( pBody );
					}
					else
					{
						m_pMapOfBodiesWithNames.Add( iName, new List<Body>() );
						m_pMapOfBodiesWithNames[ iName ].Add( pBody );
					}
				}
			}
		}

		/// <summary>
		/// Once the name is confirmed, every name's list is scanned and one occurrence of pBody is
		/// removed from each list holding it.
		/// </summary>
		public void DeleteFromMap( Body pBody )
		{
			if( null != pBody.GetUserData() )
			{
				uint iName			= ( (itlPhysicsBodyData)pBody.GetUserData() ).Name;
				if( 0 != iName && m_pMapOfBodiesWithNames.ContainsKey( iName ) )
				{
					int iSize	= m_pMapOfBodiesWithNames.Count;
					for( int i = 0; i < iSize; ++i )
					{
						List< Body > pList	= m_pMapOfBodiesWithNames.Values.ElementAt( i );

						if( pList.Contains( pBody ) )
						{
							pList.Remove( pBody );
						}
					}
				}
			}
		}

		/// <summary>
		/// Name 0 is skipped; the first object with a name creates its list.
		/// </summary>
		public void AddGraphicObjectToMap( itlRenderObject pObject )
		{
			uint iName		= pObject.Name;
			if( 0 != iName )
			{
				if( m_pMapOfTexturedQuadsWithNames.ContainsKey( iName ) )
				{
					m_pMapOfTexturedQuadsWithNames[ iName ].Add( pObject );
				}
				else
				{
					m_pMapOfTexturedQuadsWithNames.Add( iName, new List<itlRenderObject>() );
					m_pMapOfTexturedQuadsWithNames[ iName ].Add( pObject );
				}
			}
		}

		/// <summary>
		/// Like DeleteFromMap, it removes one occurrence of the object from every list, not only
		/// from its own name's list.
		/// </summary>
		public void DeleteGraphicObjectsFromMap( itlRenderObject pObject )
		{
			uint iName		= pObject.Name;
			if( 0 != iName && m_pMapOfTexturedQuadsWithNames.ContainsKey( iName )  )
			{
				int iSize					= m_pMapOfTexturedQuadsWithNames.Values.Count;
				for( int i = 0; i < iSize; ++i )
				{
					List< itlRenderObject > pList	= m_pMapOfTexturedQuadsWithNames.Values.ElementAt( i );

					if( pList.Contains( pObject ) )
					{
						pList.Remove( pObject );
					}
				}
			}
		}


        /// <summary>
        /// User data must be itlPhysicsBodyData. The entry is overwritten if present, and the
        /// counter is raised: loading id 40 while it is 12 makes the next getUniqueId return 41.
        /// </summary>
        public void AddToUniqueBodyToMap( Body pBody )
		{
            itlPhysicsBodyData pData = (itlPhysicsBodyData)pBody.GetUserData();

			m_pMapOfBodiesIds[ pData.UniqueId ] = pBody;

			if( pData.UniqueId > m_iUniqueId )
			{
				m_iUniqueId = pData.UniqueId;
			}
		}

        public void AddToUniqueTexturedQuadToMap( itlRenderObject pQuad )
		{
        }

        /// <summary>
        /// Stores the fixture's Shape rather than the Fixture, keyed by the shape data's id, and
        /// raises the shape counter the same way.
        /// </summary>
        public void AddToUniqueShapeToMap( Fixture pShape )
		{
            itlPhysicsShapeData pData = (itlPhysicsShapeData)pShape.GetUserData();
            m_pMapOfShapesIds[ pData.UniqueId ]    = pShape.GetShape();

            if( pData.UniqueId > m_iShapeUniqueId )
            {
                m_iShapeUniqueId    = pData.UniqueId;
            }
		}

		/// <summary>
		/// Only acts when the map still holds this very body under its id, so a different body
		/// registered later under the same id is left alone.
		/// </summary>
		public void DeleteFromUniqueBodyMap( Body pBody )
		{
			itlPhysicsBodyData pData	= (itlPhysicsBodyData)pBody.GetUserData();
			bool bFound					= m_pMapOfBodiesIds.ContainsKey( pData.UniqueId );

			if( bFound )
			{
            
				// Ids issued after loading are removed outright; ids from the level file keep
				// their key with a null value, so GetUniqueBodyFromMap returns null for them.
				if( pData.UniqueId > m_iInitialUniqueId )
				{
                    if( pBody == m_pMapOfBodiesIds[ pData.UniqueId ] )
                    {
                        m_pMapOfBodiesIds.Remove( pData.UniqueId );
                    }
				}
				else
				{
                    if( pBody == m_pMapOfBodiesIds[ pData.UniqueId ] )
                    {
                        m_pMapOfBodiesIds[ pData.UniqueId ] = null; 
                    }
				}
			}
		}

		public void DeleteFromUniqueTexturedQuadMap( itlRenderObject pQuad )
		{
		}

		public void DeleteFromUniqueShapeMap( Fixture pShape )
		{
            itlPhysicsShapeData pData = (itlPhysicsShapeData)pShape.GetUserData();
            bool bFound  = m_pMapOfShapesIds.ContainsKey( pData.UniqueId );

            // Removed only if the stored shape is this fixture's shape.
            if( bFound && pShape.GetShape() == m_pMapOfShapesIds[ pData.UniqueId ] )
            {
                m_pMapOfShapesIds.Remove( pData.UniqueId );
            }
		}

		public Body GetUniqueBodyFromMap( uint iUniqueId )
		{
			// Null both for unknown ids and for loaded ids whose body was removed.
			return m_pMapOfBodiesIds.ContainsKey( iUniqueId ) ? m_pMapOfBodiesIds[ iUniqueId ] : null;
		}

		public Shape GetUniqueShapeFromMap( uint iUniqueId )
		{
			return m_pMapOfShapesIds.ContainsKey( iUniqueId ) ? m_pMapOfShapesIds[ iUniqueId ] : null;
		}

		public Body CreateBody( BodyDef pDef )
		{
			return m_world.CreateBody( pDef );
		}

        public Joint CreateJoint( JointDef pDef )
        {
             return m_world.CreateJoint( pDef );
        }

		/// <summary>
		/// Detaches a body from every structure that refers to it, and only then destroys it in the
		/// world, because the steps above walk its fixture list. The return value is true only if a
		/// particle generator reported removing it.
		/// </summary>
		public bool RemoveBody( Body pBody )
        {
			bool bRemove					= false;

			itlPhysicsBody pPhysicsBody		= null;

			if( null != pBody.GetUserData() )
			{
				// A null pPhysicsBody marks a body with no owning wrapper; in that case its shape
				// data and body data are deleted here.
				pPhysicsBody				= ( (itlPhysicsBodyData)pBody.GetUserData() ).Body;
			}

            int particleGenSize	    		= m_pListOfParticleGenerators.Count;

            for( int iPos = 0; iPos < particleGenSize; ++iPos )
            {
                // Uses |= rather than ||, so every generator is asked even after one returns true.
                bRemove |= m_pListOfParticleGenerators[ iPos ].RemoveBody(	pBody );
            }

            DeleteFromMap( pBody );
            DeleteFromUniqueBodyMap( pBody );

            Fixture shapeList			        = pBody._fixtureList;
            itlPhysicsShapeData pData           = null;

			int contacts							= 0;	// count of contacts
			int soundContacts						= 0;	// count of sound contacts
			
			while( null != shapeList )
			{
                pData   = (itlPhysicsShapeData)shapeList.GetUserData();

                if( null == pPhysicsBody )
				{
					itlUtil.SAFE_DELETE( pData );
					pData	= null;
				}

				// clear contacts that involve this shape
				contacts						= m_pListOfSensorContactsActive.Count;

				// check all active sensor contacts for links to this shape: cut vs ore, possibly canvas?
 				for( int c = 0; c < contacts; ++c )
				{
					itlSensorContact sc			= m_pListOfSensorContactsActive[ c ];

					if( ( sc != null ) )
                    {
                        // A contact whose sensor is this fixture is deactivated, and one that only
                        // touched it loses its Other reference.
                        if( sc.Sensor == shapeList )
                        {
                            sc.Active				= false;
                        }
                        else if( sc.Other == shapeList )
                        {
                            sc.Other				= null;
                        }
                    }
				}

				// check all active sound contacts for links to this shape: cut vs ore, possibly canvas?
                soundContacts						= m_pListOfSoundContactsActive.Count;
				for( int s = 0; s < soundContacts; ++s )
				{
					itlSoundContact sc			= m_pListOfSoundContactsActive[ s ];

					if( ( sc != null ) )
					{
						if( ( sc._fixtureA == shapeList ) || ( sc._fixtureB == shapeList ) )
						{
							sc.Active			= false;
						}
					}
				}

                int timedSensorActionCount  = m_pListOfTimedSensorActionsActive.Count;
                for( int timedSensorAction = 0; timedSensorAction < timedSensorActionCount; ++timedSensorAction )
                {
                    TimedSensorAction action	= m_pListOfTimedSensorActionsActive[ timedSensorAction ];

                    if( action != null )
                    {
                        // Timed actions keep running but lose references to this fixture, since
                        // the action is still performed when its duration runs out.
                        if( action.SensorShape == shapeList )
                        {
                            action.SensorShape       = null;
                        }

                        if( action.OtherShape == shapeList )
                        {
                            action.OtherShape        = null;
                        }
                    }
                }

				DeleteFromUniqueShapeMap( shapeList );
                shapeList			= shapeList.GetNext();
			}

			shapeList					= null;

			m_pListOfRenderObjectsToDelete.Clear();

			itlPhysicsLayer pLayer		= m_pLayerList[ m_iPhysicsLayerIndex ];
			int iLayerCount				= pLayer.GetGraphicList().Count;
			itlRenderObject pSprite				= null;

			// Sprites that detach one of the body's fixtures are collected first and removed from
			// the layer only after this scan is finished; they leave their render region here.
			for( int i = 0; i < iLayerCount; ++i )
			{
				pSprite				= pLayer.GetGraphicList()[ i ];
				if( pSprite != null )
				{
					shapeList		= pBody._fixtureList;
					while( null != shapeList )
					{
						if( pSprite.CommandDetachShape( shapeList ) )
						{
							m_pListOfRenderObjectsToDelete.Add( pSprite );
							m_pRenderRegionManager.RemoveObject( pSprite );
						}

                        shapeList     = shapeList.GetNext();
					}
				}
			}

            itlAiActor pActor       = null; 

            shapeList               = pBody._fixtureList;
            while( null != shapeList)
            {
                // An actor bound to a fixture is removed only when it detaches that fixture and
                // DeleteOnBoundViolation is true.
                pActor              = m_pActorManager.GetActor( pBody, shapeList ); 
                if( null != pActor && pActor.CommandDetachShape( shapeList ) && pActor.DeleteOnBoundViolation() )
                {  
                    pActor.UnRegisterInternalAi( m_pActorManager );
                    m_pActorManager.RemoveActor( pActor );
                }

                shapeList           = shapeList.GetNext();
            }

			iLayerCount					= m_pListOfRenderObjectsToDelete.Count;
			for( int i = 0; i < iLayerCount; ++i )
			{
				pLayer.RemoveRenderObject( m_pListOfRenderObjectsToDelete[ i ] );
				m_pListOfRenderObjectsToDelete[ i ] = null;
			}

			m_pListOfRenderObjectsToDelete.Clear();
	
			// physics object userdata is deleted as part of the body handling

			itlPhysicsBodyData bodydata	= (itlPhysicsBodyData)pBody.GetUserData();
			if( null == pPhysicsBody )
			{
				itlUtil.SAFE_DELETE( bodydata );
				bodydata				= null;
			}

			// remove from bodies list if created from ui
			int num							= m_pListOfBodies.Count;

			// Only a wrapper found through the body data is removed, and the loop stops at the
			// first match.
			for( int i = 0; i < num; ++i )
			{
				// never bothered about static stuff, can leave
				if( null != pPhysicsBody && m_pListOfBodies[ i ] == pPhysicsBody )
				{
					pPhysicsBody				= m_pListOfBodies[ i ];
					m_pListOfBodies.RemoveAt( i );
					itlUtil.SAFE_DELETE( pPhysicsBody );
					pPhysicsBody				= null;
					break;
				}
			}

            // The world body is destroyed last, after all lookups through its fixtures are done.
            m_world.DestroyBody( pBody );
			return bRemove;
        }

        public bool RemoveJoint( Joint pJoint )
		{
            m_world.DestroyJoint( pJoint );

            // Destroys the joint in the world and always returns true.
            return true;
		}

		void update()
		{
		}

        /// <summary>
        /// Counts each active timed action down by the time step in milliseconds and fires it once
        /// the duration is no longer positive: 50 with 16 ms steps goes 34, 18, 2, -14 and fires on
        /// the fifth call, while 0 fires on the first.
        /// </summary>
        public void updateTimedSensorActions()
        {
            int timedSensorActionCount  = m_pListOfTimedSensorActionsActive.Count;

            for( int i = 0; i < timedSensorActionCount; ++i )
            {
                TimedSensorAction action	= m_pListOfTimedSensorActionsActive[ i ];
            
                if( action.Duration > 0 )
                {
                    action.Duration      -= (int)PhysicsView.getInstance().getTimeStepMS();
                }
                else
                {
                    // The action's Sensor must be set, and its shape references may be null if
                    // RemoveBody cleared them.
                    action.Sensor.performAction( action.ContactState, action.SensorShape, action.OtherShape, null, this );
                    action.Active       = false;
                    m_pListOfTimedSensorActionsActive.Remove( action);
                    // Stepping i and the count back revisits the slot that Remove just filled with
                    // the next action.
                    --i;
                    --timedSensorActionCount;
                }
            }
        }

		//
		// handles all contacts and contact persisted / removed
		//
		public void updateSensorContacts()
        {
            // clear the active sensor event behaviour list for all sensors
            int iBehaviourCount			= m_pListOfSensors.Count;
			// Behaviour lists are emptied at the start of each call, so they hold only what this
			// call's setupAction passes add.
			for( int i = 0; i < iBehaviourCount; ++i )
			{
				if( ( m_pListOfSensors[ i ] != null ) && ( m_pListOfSensors[ i ].BehaviourList != null ) )
				{
					m_pListOfSensors[ i ].BehaviourList.Clear();
				}
			}
            
			itlPhysicsShapeData pData		= null;

			int statementCount				= 0;
			int actionCount					= 0;
			int contactCount				= m_pListOfSensorContactsActive.Count;

			// deal with sensor states
			for( int contactIndex = 0; contactIndex < contactCount; ++contactIndex )
			{
				itlSensorContact sc					= m_pListOfSensorContactsActive[ contactIndex ];
                
				if( ( sc != null ) && ( sc.Active ) )
				{
					// A contact whose sensor fixture was cleared is deactivated, and Step prunes
					// it afterwards.
					if( sc.Sensor == null )
					{
						sc.Active					= false;
						continue;
					}

					pData								= (itlPhysicsShapeData)sc.Sensor.GetUserData();

					if( ( pData != null ) && ( pData.Active ) )
					{
                        // ActiveEnter makes enter-active triggers fire once per contact until the
                        // exit branch resets it.
                        if( !sc.ActiveEnter )
						{
							// need t be careful when using WhileActive - during PRESSUP it will be set to false in the actions - so never resets
							if( sc.State != default( ContactState ) )
							{
                                // check for items with enter active flags
								actionCount				= pData.SensorList.Count;
								for( int i = 0; i < actionCount; ++i )
								{
									// Entries in SensorList are positions in m_pListOfSensors, and
									// out-of-range entries are skipped.
									if( ( pData.SensorList[ i ] >= 0 ) && ( pData.SensorList[ i ] < m_pListOfSensors.Count ) )
									{
										itlPhysicsSensor pSensor		= m_pListOfSensors[ pData.SensorList[ i ] ];
										if( ( pSensor != null ) && ( pSensor.isTriggered( itlPhysicsSensor.InputType.INPUT_ENTER_ACTIVE, sc.Sensor, sc.Other, this, sc.OtherName ) ) )
										{
											pSensor.performTimedAction( ContactState.e_contactAdded, sc.Sensor, sc.Other, sc, this );
										}
									}
								}

								// START check the statement items to see if any contain the 'enter active' attribute, so that actions may perform
                                statementCount				= pData.StatementList.Count;

                                for( int i = 0; i < statementCount; ++i )
								{
                                    if( ( pData.StatementList[i] != -1 ) && ( pData.StatementList[i] < m_statements.Count ) && ( m_statements[ pData.StatementList[ i ] ] != null ) ) 
									{
										// buildActionList evaluates the statement against the
										// current variables and returns sensor indices.
										List< short > b = m_statements[ pData.StatementList[ i ] ].buildActionList( m_variables );
										actionCount	= b.Count;

										for( int k = 0; k < actionCount; ++k )
										{
											int index			= b[ k ];
											
											if( ( index >= 0 ) && ( index < m_pListOfSensors.Count ) )
											{
												itlPhysicsSensor pSensor		= m_pListOfSensors[ index ];
	
												if( ( pSensor != null ) && ( pSensor.isTriggered( itlPhysicsSensor.InputType.INPUT_ENTER_ACTIVE, sc.Sensor, sc.Other, this, sc.OtherName ) ) )
												{
													pSensor.performTimedAction( ContactState.e_contactAdded, sc.Sensor, sc.Other, sc, this );
												}
											}
										}
									}
								}
								// END check the statement items to see if any contain the 'enter active' attribute, so that actions may perform

							}

							sc.ActiveEnter			= true;
							sc.ActiveExit			= false;
						}

                        // One id per action, counted across the sensor list and then the statement
                        // actions, and turned into a bit with 1 << id; ids of 32 and up reuse bits
                        // because C# masks the shift count to five bits, so 1 << 33 equals 2.
                        int iBehaviourId        = 0;

                        // START setup all action behaviours		
						actionCount					= pData.SensorList.Count;
						for( int i = 0; i < actionCount; ++i )
						{
                            setupAction( pData.SensorList[ i ], iBehaviourId++, pData, sc );
						}

						// setup statement behaviours		
						statementCount				= pData.StatementList.Count;
						for( int i = 0; i < statementCount; ++i )
						{
                            if( ( pData.StatementList[i] != -1 ) && ( pData.StatementList[i] < m_statements.Count ) && ( m_statements[ pData.StatementList[ i ] ] != null ) ) 
							{
                                List< short > b = m_statements[ pData.StatementList[ i ] ].buildActionList( m_variables );
								actionCount		= b.Count;

								for( int k = 0; k < actionCount; ++k )
								{
									int index				= b[ k ];

									// Only negative indices are filtered here; setupAction rejects
									// indices past the sensor list.
									if( index >= 0 )
									{
                                        setupAction( index, iBehaviourId++, pData, sc );
									}
								}
							}
                        }
						// END setup all behaviours

						if( sc.ContactCount > 0 )
						{
							// Contacts still touching move to persisted.
							sc.State				= ContactState.e_contactPersisted;
						}
						else
						{
							// cannot reset e_contactAdded otherwise some attributes may not get to PRESSUP, which relies on that state - some PRESSUP actions have a 'remove' flag to reset anyway
							if( sc.State == ContactState.e_contactRemoved )
							{
								// With no contacts left, the first call sets e_contactRemoved and
								// the following call deactivates, so a finished contact stays one
								// extra update in the removed state.
								sc.Active			= false;
							}
							else
							{
								sc.State			= ContactState.e_contactRemoved;
							}
						}
					}

                    // A shape whose data is inactive and whose contact has ended is deactivated,
                    // but the exit branch below still runs in this same call.
                    if( !pData.Active && ( sc.ContactCount <= 0 ) )
					{
                        sc.Active			= false;
                    }
	
                    if( ( !pData.Active ) && ( !sc.ActiveExit ) )
					{
                        // pData.Active is true only while the exit triggers run and is set back to
                        // false afterwards.
                        pData.Active				= true;

                        actionCount					= pData.SensorList.Count;
                        for( int i = 0; i < actionCount; ++i )
                        {
							if( ( pData.SensorList[ i ] >= 0 ) && ( pData.SensorList[ i ] < m_pListOfSensors.Count ) )
							{
								itlPhysicsSensor pSensor		= m_pListOfSensors[ pData.SensorList[ i ] ];
								if( ( pSensor != null ) && ( pSensor.isTriggered( itlPhysicsSensor.InputType.INPUT_EXIT_ACTIVE, sc.Sensor, sc.Other, this, sc.OtherName ) ) )
								{
									pSensor.performTimedAction( ContactState.e_contactRemoved, sc.Sensor, sc.Other, sc, this );
								}
							}
						}

                        statementCount				= pData.StatementList.Count;
						for( int i = 0; i < statementCount; ++i )
						{
                            if( ( pData.StatementList[i] != -1 ) && ( pData.StatementList[i] < m_statements.Count ) && ( m_statements[ pData.StatementList[ i ] ] != null ) ) 
                            {
                                List< short > b = m_statements[ pData.StatementList[ i ] ].buildActionList( m_variables ); 
                                actionCount	= b.Count;

								for( int k = 0; k < actionCount; ++k )
								{
									int index			= b[ k ];
									
									if( ( index >= 0 ) && ( index < m_pListOfSensors.Count ) )
									{
										itlPhysicsSensor pSensor		= m_pListOfSensors[ index ];
	
										if( ( pSensor != null ) && ( pSensor.isTriggered( itlPhysicsSensor.InputType.INPUT_EXIT_ACTIVE, sc.Sensor, sc.Other, this, sc.OtherName ) ) )
										{
											pSensor.performTimedAction( ContactState.e_contactRemoved, sc.Sensor, sc.Other, sc, this );
										}
									}
								}
							}
						}

						pData.Active				= false;

						// Resetting ActiveEnter lets enter-active triggers fire again if the shape
						// becomes active, and ActiveExit keeps this branch from repeating.
						sc.ActiveEnter				= false;
						sc.ActiveExit				= true;
					}
				}
			}
        }

		public void updateActionTimers()
		{
            float fTimeDiff                 = PhysicsView.getInstance().getTimeStepMS();
            int iTimerCount					= m_pListOfActionTimers.Count;

			for( int i = 0; i < iTimerCount; ++i )
			{
                // Every timer advances by the physics time step in milliseconds, the same delta
                // that timed sensor actions use.
                m_pListOfActionTimers[ i ].Update( fTimeDiff, this );
            }
        }

        public void updateTimerDuration( float fTimerSpeedMult )
        {
            m_fTimerSpeedMult    = fTimerSpeedMult;

            // The multiplier is always stored, but durations are rescaled only when it is not 1.0:
            // a current duration of 2000 with 0.5 becomes 1000.
            if ( fTimerSpeedMult != 1.0 )
            {
                int iTimerCount					= m_pListOfActionTimers.Count;

			    for( int i = 0; i < iTimerCount; ++i )
			    {
                    m_pListOfActionTimers[ i ].SetDuration( m_pListOfActionTimers[ i ].CurrentDuration * fTimerSpeedMult );
                }
            }
		}

       	public override void BoundaryViolated( Box2D.XNA.Body body )
		{
			// A body already queued returns early, so it is only queued and scanned once.
			int size			= m_pListOfDeletedBodies.Count;
			for( int i = 0; i < size; ++i )
			{
				if( m_pListOfDeletedBodies[ i ] == body )
				{
					return;
				}
			}

			m_pListOfDeletedBodies.Add( body );

			// handle sensors / sounds / other items - do not delete here, otherwise get physics errors
			int contactCount	= 0;
			int soundContactCount = 0;

            // Contacts are only deactivated or unlinked here; the body itself is destroyed by Step
            // after the world step.
            for ( Fixture fixture = body._fixtureList; fixture != null; fixture = fixture.GetNext()  )
			{
				// clear contacts that involve this shape
				contactCount						= m_pListOfSensorContactsActive.Count;

				// check all active sensor contacts for links to this shape: cut vs ore, possibly canvas?
 				for( int c = 0; c < contactCount; ++c )
				{
					itlSensorContact sc			= m_pListOfSensorContactsActive[ c ];

					if( ( sc != null ) )
                    {
                        if( sc.Sensor == fixture )
                        {
                            sc.Active				= false;
                        }
                        else if( sc.Other == fixture )
                        {
                            sc.Other				= null;
                        }
                    }
				}

				// check all active sound contacts for links to this shape: cut vs ore, possibly canvas?
                soundContactCount						= m_pListOfSoundContactsActive.Count;
				for( int s = 0; s < soundContactCount; ++s )
				{
					itlSoundContact sc			= m_pListOfSoundContactsActive[ s ];

					if( ( sc != null ) )
					{
						if( ( sc._fixtureA == fixture ) || ( sc._fixtureB == fixture ) )
						{
							sc.Active			= false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves the camera's current target into PrevTargetToFollow with its own reference, which
		/// requires TargetToFollow to be non-null. It then installs pFollowCamera as both
		/// m_pFollowCamera and the camera target, each with an incRef, and finally releases the
		/// caller's reference.
		/// </summary>
		public void setFollowCamera( itlDefaultCamFollow pFollowCamera )
		{
			if( itlUtil.SAFE_RELEASE_REF( m_pCamera.PrevTargetToFollow ) )
			{
				m_pCamera.PrevTargetToFollow		= null;
			}

			m_pCamera.PrevTargetToFollow		= m_pCamera.TargetToFollow;
			m_pCamera.PrevTargetToFollow.incRef();

			if( itlUtil.SAFE_RELEASE_REF( m_pCamera.TargetToFollow ) )
			{
				m_pCamera.TargetToFollow		= null;
			}

			if( itlUtil.SAFE_RELEASE_REF( m_pFollowCamera ) )
			{
				m_pFollowCamera		            = null;
			}

			m_pFollowCamera			            = pFollowCamera;
			m_pFollowCamera.incRef();

			if( itlUtil.SAFE_RELEASE_REF( m_pCamera.TargetToFollow ) )
			{
				m_pCamera.TargetToFollow		= null;
			}

			m_pCamera.TargetToFollow			= pFollowCamera;
			m_pCamera.TargetToFollow.incRef();

			if( itlUtil.SAFE_RELEASE_REF( pFollowCamera ) )
			{
				pFollowCamera					= null;
			}
		}

        /// <summary>
        /// Starts a gesture: fixtures under p that have a swipe-through sensor become the first
        /// entries of the swipe list. No actions run here; with the index reset to -1, the first
        /// move runs them.
        /// </summary>
        public void swipeMouseDown( Vector2 p  )
        {
            // cancel current swiped lit
            m_iLastSwipeShapeIndex  = -1;
            m_pListOfSwipeThroughShapes.Clear();

			// check for pressDown shapes, and whether the actions include swipth through
            m_pListOfPressDownShapes.Clear();
            GetShapes( new Vector2( p.X, p.Y ), ref m_pListOfPressDownShapes );

            bool bHasSwipeThroughAction         = false;
            int shapeCount                      = m_pListOfPressDownShapes.Count;
            for( int shape = 0; shape < shapeCount; ++shape )
            {
                Fixture fixture                 = m_pListOfPressDownShapes[ shape ];
                bHasSwipeThroughAction          = false;

                // Each fixture's user data must be itlPhysicsShapeData with a SensorList.
                itlPhysicsShapeData data        = (itlPhysicsShapeData)fixture.GetUserData();
                int actionCount                 = data.SensorList.Count;

                if( actionCount == 0 )
                {
                    bHasSwipeThroughAction      = false;
                }

                for( int action = 0; action < actionCount; ++action )
                {
                    // getSensor returns null for out-of-range indices, so such entries never count
                    // as swipe-through.
                    itlPhysicsSensor sensor     = getSensor( data.SensorList[ action ] );
                    if( ( sensor != null ) && ( sensor.getInput() == itlPhysicsSensor.InputType.INPUT_SWIPE_THROUGH ) )
                    {
                        bHasSwipeThroughAction  = true;
                        break;
					}
					else
					{
                        bHasSwipeThroughAction  = false;
					}
                }

                if( bHasSwipeThroughAction )
                {
					m_pListOfSwipeThroughShapes.Add( fixture );
                }
			}
            
            m_pListOfPressDownShapes.Clear();

			m_vLastMousePos                     = p;
		}

        public void swipeMouseMove( Vector2 p )
        {
            // Moves are ignored unless the base class reports the mouse as down.
            if( !m_bMouseDown )
            {
                return;
            }

            GetShapes( new Vector2( p.X, p.Y ), ref m_pListOfPressDownShapes );

            bool bHasSwipeThroughAction                     = false;
            bool bAlreadyContainedInSwipeShapesList         = false;

            int shapeCount                      = m_pListOfPressDownShapes.Count;
            for( int shape = 0; shape < shapeCount; ++shape )
            {
                Fixture fixture                 = m_pListOfPressDownShapes[ shape ];
                bHasSwipeThroughAction          = false;
                bAlreadyContainedInSwipeShapesList = false;

				int swipeShapeCount				= m_pListOfSwipeThroughShapes.Count;
				for( int swipeShape = 0; swipeShape < swipeShapeCount; ++swipeShape )
				{
					Fixture swipeFixture		= m_pListOfSwipeThroughShapes[ swipeShape ];
					// Fixtures already in the swipe list are not added again, which is what keeps
					// each fixture to one run per gesture.
					if( ( swipeFixture != null ) && ( swipeFixture == fixture ) )
					{
						bHasSwipeThroughAction			= false;
						bAlreadyContainedInSwipeShapesList = true;
                        break;
                    }
                }
							
                if( !bAlreadyContainedInSwipeShapesList )
				{
                    itlPhysicsShapeData data        = (itlPhysicsShapeData)fixture.GetUserData();
                    int actionCount                 = data.SensorList.Count;

                    if( actionCount == 0 )
                    {
                        bHasSwipeThroughAction      = false;
                    }
							
                    for( int action = 0; action < actionCount; ++action )
                    {
                        itlPhysicsSensor sensor     = getSensor( data.SensorList[ action ] );
                        if( ( sensor != null ) && ( sensor.getInput() == itlPhysicsSensor.InputType.INPUT_SWIPE_THROUGH ) )
                        {
                            bHasSwipeThroughAction  = true;
                            break;
						}
						else
						{
                            bHasSwipeThroughAction  = false;
						}
                    }

					if( bHasSwipeThroughAction )
					{
						m_pListOfSwipeThroughShapes.Add( fixture );
					}
                }
            }
            
            m_pListOfPressDownShapes.Clear();


			float fDistDiff						= Vector2.Distance( p, m_vLastMousePos );

            #region Check to fill in gap between mouse positions.  Implemented more accuracy
            // Moves longer than 13.5 units also sample one extra point. It is the midpoint between
            // the two positions, e.g. from (0,0) to (20,0) it samples (10,0).
            if ( fDistDiff > m_fMaxDragDistDiff )
			{
                // The midpoint is the only extra sample, so a very long move can still skip
                // fixtures between the samples.
                Vector2 halfPos                     = ( p + m_vLastMousePos ) / 2.0f;

                GetShapes( halfPos, ref m_pListOfPressDownShapes );

                bHasSwipeThroughAction              = false;
                bAlreadyContainedInSwipeShapesList  = false;
                shapeCount                      = m_pListOfPressDownShapes.Count;
                for( int shape = 0; shape < shapeCount; ++shape )
                {
                    Fixture fixture                 = m_pListOfPressDownShapes[ shape ];
                    bHasSwipeThroughAction          = false;
                    bAlreadyContainedInSwipeShapesList = false;

                    int swipeShapeCount				= m_pListOfSwipeThroughShapes.Count;
                    for( int swipeShape = 0; swipeShape < swipeShapeCount; ++swipeShape )
                    {
                        Fixture swipeFixture		= m_pListOfSwipeThroughShapes[ swipeShape ];
                        if( ( swipeFixture != null ) && ( swipeFixture == fixture ) )
                        {
                            bHasSwipeThroughAction			= false;
                            bAlreadyContainedInSwipeShapesList = true;
                            break;
                        }
                    }
							
                    if( !bAlreadyContainedInSwipeShapesList )
				    {
                        itlPhysicsShapeData data        = (itlPhysicsShapeData)fixture.GetUserData();
                        int actionCount                 = data.SensorList.Count;

                        if( actionCount == 0 )
                        {
                            bHasSwipeThroughAction      = false;
                        }
							
                        for( int action = 0; action < actionCount; ++action )
                        {
                            itlPhysicsSensor sensor     = getSensor( data.SensorList[ action ] );
                            if( ( sensor != null ) && ( sensor.getInput() == itlPhysicsSensor.InputType.INPUT_SWIPE_THROUGH ) )
                            {
                                bHasSwipeThroughAction  = true;
                                break;
						    }
						    else
						    {
                                bHasSwipeThroughAction  = false;
						    }
                        }

					    if( bHasSwipeThroughAction )
					    {
						    m_pListOfSwipeThroughShapes.Add( fixture );
					    }
                    }
                }
            
                m_pListOfPressDownShapes.Clear();
            }
            #endregion
            
            // perform swipe through actions on any shapes not performed already
            int swipeShapesSize                     = m_pListOfSwipeThroughShapes.Count;

			// Runs only the entries added since the last call: if indices 0 and 1 already ran and
			// this move added one fixture, only index 2 runs and the index becomes 2.
			for( int i = m_iLastSwipeShapeIndex + 1; i < swipeShapesSize; ++i )
			{
                itlPhysicsSensor.RunStatementsActions( m_pListOfSwipeThroughShapes[ i ], null, itlPhysicsSensor.InputType.INPUT_SWIPE_THROUGH, this, 0 );
			}

			m_iLastSwipeShapeIndex					= swipeShapesSize - 1;
            m_vLastMousePos                         = p;
        }

		/// <summary>
		/// Ends the gesture, so the next gesture's fixtures can fire again.
		/// </summary>
		public void swipeMouseUp( Vector2 p )
        {
            m_pListOfPressDownShapes.Clear();
            m_pListOfSwipeThroughShapes.Clear();
            m_iLastSwipeShapeIndex          = -1;
        }

        /// <summary>
        /// Records the shake and its intensity.
        /// </summary>
        public void onShake( float fIntensity )
        {
            m_bShake            = true;
            m_fShakeIntensity   = fIntensity;
        }

		/// <summary>
		/// Gives the sensor at iActionIndex the behaviour bit 1 &lt;&lt; iID, for example bit 8 for
		/// id 3. The bit is set in TriggerBodyValid when the sensor finds a filter body, and
		/// performBehaviour runs when the bit is set or the sensor triggers on all and Other has no
		/// user data. initAction always runs.
		/// </summary>
		void setupAction( int iActionIndex, int iID, itlPhysicsShapeData pData, itlSensorContact sc )
        {
			if( iActionIndex < 0 || iActionIndex >= m_pListOfSensors.Count )
			{
                return;
            }

            itlPhysicsSensor pSensor 	    = m_pListOfSensors[ iActionIndex ];
            uint behaviourId			    = (uint)( 1 << iID );

			if( ( behaviourId != ( behaviourId & sc.TriggerBodyValid ) ) && pSensor.getTriggerFilterBody( sc.SensorLocked, sc.OtherLocked, this, sc.OtherName ) != null )
			{
				sc.TriggerBodyValid			|= behaviourId;
            }

            // setup the filters for trigger
			if( ( behaviourId == ( behaviourId & sc.TriggerBodyValid ) ) || 
                ( ( pSensor.Filter == itlPhysicsSensor.FilterType.TRIGGER_ON_ALL ) && ( sc.Other != null ) && ( sc.Other.GetUserData() == null ) ) )
			{
                pSensor.performBehaviour( sc.Sensor, sc.Other, this );
			}
            
            // setup the actions - force input filter is now handled at contact listener level so that collision response is still accurate
			pSensor.initAction( behaviourId, sc, this );
            // Cleared after each call, so a bit set above affects only this call.
            sc.TriggerBodyValid     = 0;
        }

        /// <summary>
        /// Uses the same layer order as Step. Parallax layers draw with the projection shifted to
        /// the layer position and then reset to the camera centre; the physics slot draws
        /// behind-physics content, actors behind, the physics layer, and then actors in front.
        /// </summary>
        public void render()
        {
			int layerCount			= m_pLayerList.Count;

            if( 0 < layerCount )
            {
                itlGraphicLayer pLayer  = null;
                for ( int i = 0; i < layerCount; ++i )
                {
                    if( ( i != m_iPhysicsLayerIndex ) && ( null != m_pLayerList[ i ] ) )
                    {
                        pLayer           = (itlGraphicLayer)(object)m_pLayerList[i];

                        if( pLayer.Type == itlGraphicLayer.eGraphicLayerType.LAYERTYPE_PARALLAXING )
                        {
							// move graphics layer
							Matrix tempTransform		= Matrix.CreateTranslation( -( pLayer.Position.X ), -( pLayer.Position.Y ), 0.0f );
                            // Translation multiplied by the orientation rotation, so the layer
                            // offset is applied first and the screen rotation second.
                            MainApp.getInstance.getEffect.Projection     = Matrix.Multiply( tempTransform, m_rotMatZ );	

                            RenderLayer( i, pLayer.RegionInside );
                       
					        // reset
							tempTransform				= Matrix.CreateTranslation( -m_pCamera.m_viewCenter.X, -m_pCamera.m_viewCenter.Y, 0.0f );
                            MainApp.getInstance.getEffect.Projection     = Matrix.Multiply( tempTransform, m_rotMatZ );
                        }
                        else
                        {
                            RenderLayer( i, m_pCamera.GetRenderRegion() );
                        }
                    }
                    else
                    {
                        EngineManager.Instance.GetGameManager().RenderBehindPhysics();

                        m_pActorManager.RenderBehind();

                        RenderLayer( m_iPhysicsLayerIndex, m_pCamera.GetRenderRegion() );

                        m_pActorManager.RenderFront();
                    }
                }
            }
        }

		void prepareRender(){}

        /// <summary>
        /// A null region draws nothing. Otherwise it updates the region and its attached regions,
        /// resets the layer's buckets, refills them, and renders each bucket in list order.
        /// </summary>
        public void RenderLayer(int iLayer, itlRenderRegion pRenderRegion)
        {
            if( pRenderRegion != null )
            {
                pRenderRegion.Update( iLayer );

                int renderRegionCount    = pRenderRegion.m_lAttachedRenderRegions.Count;

                for(int iNum = 0; iNum < renderRegionCount; iNum++)
                {
                    pRenderRegion.m_lAttachedRenderRegions[iNum].Update(iLayer);
                }

                itlPhysicsLayer pPhysicsLayer   = m_pLayerList[iLayer];

                // reset render region buckets
                renderRegionCount    = pPhysicsLayer.RenderBuckets.Count;
                for(int i=0; i < renderRegionCount; i++)
                {
                    pPhysicsLayer.RenderBuckets[i].Reset();
                }


                bool bBaseRegionAdded = false;
                renderRegionCount    = pRenderRegion.m_lAttachedRenderRegions.Count;

                for(int iNum=0; iNum < renderRegionCount; iNum++)
                {
                    // The base region's buckets go in just before the first attached region with a
                    // larger render index, so base 5 with attached 2, 7 and 9 fills in the order
                    // 2, 5, 7, 9.
                    if(!bBaseRegionAdded && pRenderRegion.m_iRenderIndex < pRenderRegion.m_lAttachedRenderRegions[iNum].m_iRenderIndex)
                    {
                         pRenderRegion.UpdateBuckets(iLayer, ref pPhysicsLayer.m_pRenderBuckets );
                         bBaseRegionAdded = true;
                    }

                    pRenderRegion.m_lAttachedRenderRegions[iNum].UpdateBuckets(iLayer, ref pPhysicsLayer.m_pRenderBuckets );
                }

                // If no attached region has a larger index, or there are none, the base region
                // fills last.
                if(!bBaseRegionAdded)
                {
                   pRenderRegion.UpdateBuckets( iLayer, ref pPhysicsLayer.m_pRenderBuckets );
                   bBaseRegionAdded = true;
                }

                renderRegionCount   = pPhysicsLayer.RenderBuckets.Count;
                for(int iNum = 0; iNum < renderRegionCount; iNum++)
                {
                    pPhysicsLayer.RenderBuckets[ iNum ].Render();
                } 
            }
        }

        public void onDeviceOrientationChanged( DisplayOrientation orientation )
        {
            // flip y
            if ( orientation == DisplayOrientation.LandscapeLeft )
            {
                // LandscapeLeft uses -90 degrees and LandscapeRight +90 degrees; other
                // orientations keep the current matrix.
                m_rotMatZ = Matrix.CreateRotationZ( -(float)(Math.PI/2) );
			}
            else if ( orientation == DisplayOrientation.LandscapeRight )
			{
                m_rotMatZ = Matrix.CreateRotationZ( (float)(Math.PI/2) );
			}
		}
	}

	//---------------------------------------------------------------------

} // end Implode namespace
