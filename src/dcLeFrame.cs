/*
 * Builds and edits one level-editor frame: a dynamic physics body with a box fixture in the middle
 * and an optional triangle fixture at each end, and a render quad for every part whose animation
 * depends on edge type, material and a random variant. createInstance and Load fill the type
 * fields and call CreateMiddle. CreateMiddle makes the body and middle fixture first, then calls
 * CreateLeft and CreateRight, which read the middle half width and may attach their quads to the
 * middle fixture. Scale, material, edge and restore edits all read a pose, clear every part
 * reference and run CreateMiddle again with the updated type fields. Tint methods write RGB bytes
 * into each quad's material colour and push them to its mesh, and SaveSize, Save and Load share
 * one fixed record layout.
 */
using System;
using Microsoft.Xna.Framework;
using Box2D.XNA;

namespace Implode
{
    /// <summary>
    /// One editable frame; its public state is the four type fields plus the body, fixtures and
    /// quads that CreateMiddle rebuilds from them.
    /// </summary>
    public class dcLeFrame
    {
        /// <summary>
        /// End type for each side. EDGE_NORMAL gets no fixture of its own and only draws a
        /// half-unit cap over the end of the middle box; EDGE_SPIKE and EDGE_WEDGE each add a
        /// three-vertex fixture to the body.
        /// </summary>
        public enum eEdges
        {
            EDGE_NORMAL,
            EDGE_SPIKE,
            EDGE_WEDGE
        };
        
        /// <summary>
        /// For SIX to TWENTY the name is the middle box's full width in physics units. ChangeScale
        /// relies on the numeric order to step one size up or down, and Save and Load store the
        /// value as a single byte.
        /// </summary>
        public enum eMiddle
        {
            MIDDLE_SIX,
            MIDDLE_EIGHT,
            MIDDLE_TEN,
            MIDDLE_TWELVE,
            MIDDLE_FOURTEEN,
            MIDDLE_SIXTEEN,
            MIDDLE_EIGHTEEN,
            MIDDLE_TWENTY,
            MIDDLE_THIRTYTWO,
            MIDDLE_SIXTYFOUR,
        }

        /// <summary>
        /// Cast to byte, this becomes the shape data's MaterialIndex and the stored material byte;
        /// ChangeMaterial toggles between the two values.
        /// </summary>
        public enum eMaterial
        {
            MATERIAL_CONCRETE,
            MATERIAL_STEEL
        }

        private Body m_pBodyMain;
        private Fixture m_pLeftShape;
        private Fixture m_pMiddleShape;
        private Fixture m_pRightShape;
        private itlRenderQuad m_pLeftQuad;
        private itlRenderQuad m_pMiddleQuad;
        private itlRenderQuad m_pRightQuad;
        private dcLevelEditor m_parentEditor;
        private eEdges m_eLeft;
        private eMiddle m_eMiddle;
        private eEdges m_eRight;
        private eMaterial m_eMaterial;
        /// <summary>
        /// Half the middle box's full width, set by CreateMiddle before the edges are built;
        /// CreateLeft and CreateRight place their triangles and normal caps from it, e.g.
        /// MIDDLE_TEN gives 5.
        /// </summary>
        private float m_fMiddleQuadWidthHalf;
        /// <summary>
        /// Pose captured by Backup and rebuilt from by Restore; it stays at zero until Backup is
        /// called.
        /// </summary>
        private Vector2 m_vSavedPos = Vector2.Zero;
        private float m_fSavedAngle;
        /// <summary>
        /// Scratch buffers shared by the tint methods so repeated colour updates reuse the same
        /// arrays; m_iTempColour2 holds only the right edge colour in ChangeSelectedHold.
        /// </summary>
        private float[] m_fNewColour = new float[3];
        private byte[] m_iTempColour = new byte[3];
        private byte[] m_iTempColour2 = new byte[3];
        /// <summary>
        /// Texture variant 1, 2 or 3, drawn once in createInstance and passed into every later
        /// rebuild so scaling or editing a frame keeps the same look.
        /// </summary>
        private int m_iRanAnim;

        /// <summary>
        /// Instances are made only through createInstance, which Load also calls.
        /// </summary>
        protected dcLeFrame()
        {
        }

        public eEdges Left
        {
            get { return m_eLeft; }
        }

        public eMiddle Middle
        {
            get { return m_eMiddle; }
        }

        public eEdges Right
        {
            get { return m_eRight; }
        }

        public eMaterial Material
        {
            get { return m_eMaterial; }
        }

        public float MiddleQuadWidthHalf
        {
            get { return m_fMiddleQuadWidthHalf; }
        }

        public Vector2 SavedPos
        {
            get { return m_vSavedPos; }
        }

        public float SavedAngle
        {
            get { return m_fSavedAngle; }
        }

        /// <summary>
        /// Stores the part types and editor, draws the texture variant and builds body, fixtures
        /// and quads at the given position and angle through CreateMiddle.
        /// </summary>
        public static dcLeFrame createInstance(dcLevelEditor parentEditor, eEdges leftEdgePart, eMiddle middlePart, eEdges rightEdgePart, eMaterial mainMaterial, Vector2 pos, float angle)
        {
            dcLeFrame me = new dcLeFrame();

            if (me == null)
            {
                return null;
            }

            me.m_eLeft = leftEdgePart;
            me.m_eMiddle = middlePart;
            me.m_eRight = rightEdgePart;
            me.m_eMaterial = mainMaterial;
            me.m_parentEditor = parentEditor;

            itlRandomNumber cRand = EngineManager.Instance.GetRandomNumber();
            // Adding 0.5 before the int cast rounds to the nearest whole number: a draw of 1.4
            // gives 1.9 and so 1, 1.6 gives 2.1 and so 2, and 2.7 gives 3.2 and so 3. A draw
            // between 1 and 3 therefore lands on 1, 2 or 3, the cases that CreateMiddle and
            // GetEdgeAnim handle.
            me.m_iRanAnim = (int)(cRand.fastRandFloat(1.0f, 3.0f) + 0.5f);

            me.CreateMiddle(parentEditor, leftEdgePart, middlePart, rightEdgePart, mainMaterial, me.m_iRanAnim, pos, angle);

            return me;
        }

        public Body GetBody()
        {
            return m_pBodyMain;
        }

        public Fixture GetLeftShape()
        {
            return m_pLeftShape;
        }

        public Fixture GetMiddleShape()
        {
            return m_pMiddleShape;
        }

        public Fixture GetRightShape()
        {
            return m_pRightShape;
        }

        public itlRenderQuad GetLeftQuad()
        {
            return m_pLeftQuad;
        }

        public itlRenderQuad GetMiddleQuad()
        {
            return m_pMiddleQuad;
        }

        public itlRenderQuad GetRightQuad()
        {
            return m_pRightQuad;
        }

        /// <summary>
        /// Sets every quad to a colour that is elapsedTime/totalTime of the way from oldColor to
        /// newColor. For example, with old 100, new 200 and half the time gone, the channel delta
        /// is 100/255, scaled by 0.5 and back by 255 that gives 50, and the result is 150.
        /// </summary>
        public void ChangeSelected(byte[] oldColor, byte[] newColor, float elapsedTime, float totalTime)
        {
            // The fraction is not clamped, so the caller keeps elapsedTime within 0 to totalTime.
            float fApercent = (elapsedTime / totalTime);
            m_fNewColour[0] = (((float)newColor[0]) - ((float)oldColor[0])) / 255.0f;
            m_fNewColour[1] = (((float)newColor[1]) - ((float)oldColor[1])) / 255.0f;
            m_fNewColour[2] = (((float)newColor[2]) - ((float)oldColor[2])) / 255.0f;

            m_fNewColour[0] = m_fNewColour[0] * fApercent;
            m_fNewColour[1] = m_fNewColour[1] * fApercent;
            m_fNewColour[2] = m_fNewColour[2] * fApercent;

            // Each scaled delta is truncated to a byte before it is added to the old channel
            // value, so fractional steps round toward zero.
            m_iTempColour[0] = (byte)((oldColor[0]) + (byte)((m_fNewColour[0]) * 255));
            m_iTempColour[1] = (byte)((oldColor[1]) + (byte)((m_fNewColour[1]) * 255));
            m_iTempColour[2] = (byte)((oldColor[2]) + (byte)((m_fNewColour[2]) * 255));

            if (m_pLeftQuad != null)
            {
                // CopyTo writes into the quad material's own colour array, and the mesh is then
                // updated from a material colour array.
                m_iTempColour.CopyTo(m_pLeftQuad.m_rMaterial.m_rColour, 0);
                m_pLeftQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }
            if (m_pMiddleQuad != null)
            {
                m_iTempColour.CopyTo(m_pMiddleQuad.m_rMaterial.m_rColour, 0);
                m_pMiddleQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }
            if (m_pRightQuad != null)
            {
                m_iTempColour.CopyTo(m_pRightQuad.m_rMaterial.m_rColour, 0);
                m_pRightQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }
        }

        /// <summary>
        /// Applies a fixed highlight colour to all three quads as the selection tint.
        /// </summary>
        public void ChangeSelected()
        {
            // While the editor tutorial is active and has not yet reached the frame-moving step,
            // selection gives no highlight and the current colours stay.
            if (syveTiaManager.getInstance().LevelEditor.isTutorialActive() && syveTiaManager.getInstance().LevelEditor.getTutorialState() < dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_MOVE_FRAME)
            {
                return;
            }

            m_iTempColour[0] = 250;
            m_iTempColour[1] = 237;
            m_iTempColour[2] = 38;

            if ( m_pLeftQuad != null )
            {
                m_iTempColour.CopyTo(m_pLeftQuad.m_rMaterial.m_rColour, 0);
                m_pLeftQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }
            if ( m_pMiddleQuad != null )
            {
                m_iTempColour.CopyTo(m_pMiddleQuad.m_rMaterial.m_rColour, 0);
                m_pMiddleQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }
            if (m_pRightQuad != null)
            {
                m_iTempColour.CopyTo(m_pRightQuad.m_rMaterial.m_rColour, 0);
                m_pRightQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }
        }

        /// <summary>
        /// Tints the left and right edge quads with two different fixed colours while the middle
        /// quad keeps its current colour; the same tutorial guard as ChangeSelected applies.
        /// </summary>
        public void ChangeSelectedHold()
        {
            if ( syveTiaManager.getInstance().LevelEditor.isTutorialActive() && syveTiaManager.getInstance().LevelEditor.getTutorialState() < dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_MOVE_FRAME)
            {
                return;
            }

            m_iTempColour[0] = 191;
            m_iTempColour[1] = 43;
            m_iTempColour[2] = 36;

            m_iTempColour2[0] = 25;
            m_iTempColour2[1] = 158;
            m_iTempColour2[2] = 188;

            if (m_pLeftQuad != null)
            {
                m_iTempColour.CopyTo(m_pLeftQuad.m_rMaterial.m_rColour, 0);
                m_pLeftQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }

            if (m_pRightQuad != null)
            {
                m_iTempColour2.CopyTo(m_pRightQuad.m_rMaterial.m_rColour, 0);
                m_pRightQuad.Mesh.setRenderColorData(m_pRightQuad.m_rMaterial.m_rColour);
            }
        }

        /// <summary>
        /// Resets every channel of each quad's material colour to 255 and pushes it to the mesh,
        /// ending any selection or hold tint.
        /// </summary>
        public void ChangeUnSelected()
        {
            if (m_pLeftQuad != null)
            {
                m_pLeftQuad.m_rMaterial.m_rColour[0] = 255;
                m_pLeftQuad.m_rMaterial.m_rColour[1] = 255;
                m_pLeftQuad.m_rMaterial.m_rColour[2] = 255;
                m_pLeftQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }
            if (m_pMiddleQuad != null)
            {
                m_pMiddleQuad.m_rMaterial.m_rColour[0] = 255;
                m_pMiddleQuad.m_rMaterial.m_rColour[1] = 255;
                m_pMiddleQuad.m_rMaterial.m_rColour[2] = 255;
                m_pMiddleQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }
            if (m_pRightQuad != null)
            {
                m_pRightQuad.m_rMaterial.m_rColour[0] = 255;
                m_pRightQuad.m_rMaterial.m_rColour[1] = 255;
                m_pRightQuad.m_rMaterial.m_rColour[2] = 255;
                m_pRightQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
            }
        }

        /// <summary>
        /// Direction for ChangeScale: one size step up or down.
        /// </summary>
        public enum eScale
        {
            SCALE_UP,
            SCALE_DOWN
        }

        /// <summary>
        /// Steps the middle size one enum value and rebuilds the frame at its current pose. At
        /// MIDDLE_TWENTY going up or at MIDDLE_SIX going down it returns false and changes nothing;
        /// otherwise it returns true, e.g. MIDDLE_TEN up becomes MIDDLE_TWELVE and the box widens
        /// from 10 to 12 units around the same centre.
        /// </summary>
        public bool ChangeScale(eScale scaleAmount)
        {
            if (scaleAmount == eScale.SCALE_UP)
            {
                if (m_eMiddle == eMiddle.MIDDLE_TWENTY)
                {
                    return false;
                }
                else
                {
                    m_eMiddle = m_eMiddle + 1;
                }
            }
            else if (scaleAmount == eScale.SCALE_DOWN)
            {
                if (m_eMiddle == eMiddle.MIDDLE_SIX)
                {
                    return false;
                }
                else
                {
                    m_eMiddle = m_eMiddle - 1;
                }
            }

            // Position and angle are read before RemoveBody, because the body is taken out of the
            // level right after.
            itlPhysicsLevel pLevel = m_parentEditor.GetLevel();
            Vector2 p = m_pBodyMain.GetPosition();
            float angle = m_pBodyMain.GetAngle();

            // Every fixture and quad reference is cleared together with the body so that
            // CreateMiddle can assign a complete new set.
            pLevel.RemoveBody(m_pBodyMain);
            m_pBodyMain = null;
            m_pLeftShape = null;
            m_pMiddleShape = null;
            m_pRightShape = null;
            m_pLeftQuad = null;
            m_pMiddleQuad = null;
            m_pRightQuad = null;

            // The stored edge types, material and variant are reused, so only the middle size
            // differs after the rebuild.
            CreateMiddle(m_parentEditor, m_eLeft, m_eMiddle, m_eRight, m_eMaterial, m_iRanAnim, p, angle);

            return true;
        }

        /// <summary>
        /// Builds the left end: a triangle fixture on the main body for spike or wedge edges, then
        /// in every case a render quad attached to the fixture that represents that end.
        /// </summary>
        private void CreateLeft(dcLevelEditor parentEditor, eEdges leftEdgePart, eMaterial mainMaterial, int iRanAnim)
        {
            itlPhysicsLevel pLevel = parentEditor.GetLevel();

            // A normal edge has no fixture; its cap is drawn over the end of the middle box
            // instead.
            if (leftEdgePart != eEdges.EDGE_NORMAL)
            {
                FixedArray8<Vector2> pVerts = new FixedArray8<Vector2>();
                Vector2 pLocalOffset = new Vector2(0.0f, 0.0f);

                if (leftEdgePart == eEdges.EDGE_SPIKE)
                {
                    pVerts[0] = new Vector2(-0.5f, 0.0f);
                    pVerts[2] = new Vector2(0.5f, 1.0f);
                    pVerts[1] = new Vector2(0.5f, -1.0f);

                    // The spike triangle spans 1 unit in X, so it is shifted by the middle half
                    // width plus 0.5; for MIDDLE_TEN the offset is 5.5.
                    pLocalOffset.X = m_fMiddleQuadWidthHalf + 0.5f;
                }
                else if (leftEdgePart == eEdges.EDGE_WEDGE)
                {
                    pVerts[0] = new Vector2(-1.0f, 1.0f);
                    pVerts[2] = new Vector2(1.0f, 1.0f);
                    pVerts[1] = new Vector2(1.0f, -1.0f);

                    // The wedge triangle spans 2 units in X, so the shift is the middle half width
                    // plus 1; for MIDDLE_TEN that is 6.
                    pLocalOffset.X = m_fMiddleQuadWidthHalf + 1.0f;
                }

                itlPhysicsShapeData pEdgeShapeData = new itlPhysicsShapeData();
                pEdgeShapeData.MaterialIndex = (byte)mainMaterial;
                pEdgeShapeData.Active = false;
                // Three vertices from pVerts are turned into a polygon definition moved by
                // pLocalOffset and tagged with the frame's material index.
                FixtureDef pFixture = itlPhysicsShape.createPolygonDef(pLevel, 3, pVerts, pEdgeShapeData, 1.0f, true, pLocalOffset);

                //cleanup
                itlUtil.SAFE_DELETE(pEdgeShapeData);
                pEdgeShapeData = null;

                // The triangle is a fixture on the same body as the middle box, so the frame moves
                // and rotates as one rigid piece.
                m_pLeftShape = m_pBodyMain.CreateFixture(pFixture);

                itlUtil.SAFE_DELETE(pFixture);
                pFixture = null;
            }

            //ANIMATION CONSTANTS HERE
            int dAnimSetID = -1;
            int dAnimID = -1;
            // Fills the animation set and id from edge type, material and variant; both stay -1 if
            // no case matches.
            GetEdgeAnim(ref dAnimSetID, ref dAnimID, leftEdgePart, mainMaterial, iRanAnim);

            float fOffsetX = 0.0f;
            float fOffsetY = 0.0f;
            float iWidth = 0.0f;
            float iDepth = 3.0f;

            // The normal cap is 0.5 wide and centred 0.25 inside the box end. With half width 5
            // the centre is at -4.75, so the cap spans -5 to -4.5.
            if (leftEdgePart == eEdges.EDGE_NORMAL)
            {
                fOffsetX = -m_fMiddleQuadWidthHalf + 0.25f;
                iWidth = 0.5f;
            }
            else if (leftEdgePart == eEdges.EDGE_SPIKE)
            {
                // The spike and wedge quads use fixed offsets that do not depend on the middle
                // size, unlike the normal cap.
                fOffsetX = -0.165f;
                iWidth = 1.0f;
            }
            else if (leftEdgePart == eEdges.EDGE_WEDGE)
            {
                fOffsetX = -0.333f;
                fOffsetY = -0.333f;
                iWidth = 2.0f;
            }

            m_pLeftQuad = itlRenderQuad.createInstance(iWidth, iDepth, (byte)dAnimSetID, (byte)dAnimID, true/*bUpdateBucket*/, 0u, false);
            m_pLeftQuad.setOffsetX(fOffsetX);
            m_pLeftQuad.setOffsetY(fOffsetY);

            // U1 greater than U2 reverses the texture horizontally, so the left cap shows its art
            // mirrored.
            m_pLeftQuad.U1 = 1f;
            m_pLeftQuad.U2 = 0f;
            m_pLeftQuad.V1 = 0f;
            m_pLeftQuad.V2 = 1f;
            m_pLeftQuad.onUVsChanged();

            // The quad joins the render list of the physics layer, and its Layer and bucket are
            // then updated to match that layer.
            pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()].AddRenderObject(m_pLeftQuad, pLevel);

            m_pLeftQuad.Layer = pLevel.getPhysicsLayerIndex();
            m_pLeftQuad.UpdateBucket();

            // A normal edge has no left fixture, so its quad follows the middle fixture instead.
            if (leftEdgePart == eEdges.EDGE_NORMAL)
            {
                m_pLeftQuad.CommandAttachShape(m_pMiddleShape);
            }
            else
            {
                m_pLeftQuad.CommandAttachShape(m_pLeftShape);
            }
        }

        /// <summary>
        /// Rebuilds the whole frame: creates the body at pos and angle, adds the middle box fixture
        /// and quad, then calls CreateLeft and CreateRight, and finally runs the body setup step.
        /// Callers clear the old references first.
        /// </summary>
        private void CreateMiddle(dcLevelEditor parentEditor, eEdges leftEdgePart, eMiddle middlePart, eEdges rightEdgePart, eMaterial mainMaterial, int iRanAnim, Vector2 pos, float angle)
        {
            itlPhysicsLevel pLevel = parentEditor.GetLevel();


            //Middle
            BodyDef pBodyDef = new BodyDef();
            pBodyDef.fixedRotation = false;
            pBodyDef.bullet = false;
            // The body is dynamic and free to rotate.
            pBodyDef.type = BodyType.Dynamic;

            m_pBodyMain = itlPhysicsBody.CreateBody(pLevel, ref pBodyDef, pos, angle);

            FixtureDef pNewFixturedef = new FixtureDef();
            pNewFixturedef.shape = new PolygonShape();

            float iWidth = 0.0f;
            float iDepth = 3.0f;

            // SetAsBox takes half extents, so MIDDLE_SIX makes a box 6 wide and 2 tall; iWidth
            // keeps the full width for the render quad.
            switch (middlePart)
            {
                case eMiddle.MIDDLE_SIX:
                    (pNewFixturedef.shape as PolygonShape).SetAsBox(3.0f, 1.0f);
                    iWidth = 6.0f;
                    break;
                case eMiddle.MIDDLE_EIGHT:
                    (pNewFixturedef.shape as PolygonShape).SetAsBox(4.0f, 1.0f);
                    iWidth = 8.0f;
                    break;
                case eMiddle.MIDDLE_TEN:
                    (pNewFixturedef.shape as PolygonShape).SetAsBox(5.0f, 1.0f);
                    iWidth = 10.0f;
                    break;
                case eMiddle.MIDDLE_TWELVE:
                    (pNewFixturedef.shape as PolygonShape).SetAsBox(6.0f, 1.0f);
                    iWidth = 12.0f;
                    break;
                case eMiddle.MIDDLE_FOURTEEN:
                    (pNewFixturedef.shape as PolygonShape).SetAsBox(7.0f, 1.0f);
                    iWidth = 14.0f;
                    break;
                case eMiddle.MIDDLE_SIXTEEN:
                    (pNewFixturedef.shape as PolygonShape).SetAsBox(8.0f, 1.0f);
                    iWidth = 16.0f;
                    break;
                case eMiddle.MIDDLE_EIGHTEEN:
                    (pNewFixturedef.shape as PolygonShape).SetAsBox(9.0f, 1.0f);
                    iWidth = 18.0f;
                    break;
                case eMiddle.MIDDLE_TWENTY:
                    (pNewFixturedef.shape as PolygonShape).SetAsBox(10.0f, 1.0f);
                    iWidth = 20.0f;
                    break;
            }

            // Set here, before CreateLeft and CreateRight run, because both place their parts from
            // this value.
            m_fMiddleQuadWidthHalf = iWidth / 2;

            itlPhysicsShapeData pEdgeShapeData = new itlPhysicsShapeData();
            pEdgeShapeData.MaterialIndex = (byte)mainMaterial;
            pEdgeShapeData.Active = false;
            // The temporary box shape only supplies vertices; the fixture that is actually used
            // comes from createPolygonDef, with the material index and no local offset.
            FixtureDef pFixtureDef = itlPhysicsShape.createPolygonDef(pLevel, (pNewFixturedef.shape as PolygonShape)._vertexCount, (pNewFixturedef.shape as PolygonShape)._vertices, pEdgeShapeData, 1.0f, true);

            //cleanup
            itlUtil.SAFE_DELETE(pEdgeShapeData);
            pEdgeShapeData = null;

            // The middle fixture must exist before the edges are built, since normal caps attach
            // their quads to it.
            m_pMiddleShape = m_pBodyMain.CreateFixture(pFixtureDef);

            itlUtil.SAFE_DELETE(pFixtureDef);
            pFixtureDef = null;

            int dAnimSetID = -1;
            int dAnimID = -1;

            // Picks the tiling wall animation from material and variant 1 to 3; any other variant
            // leaves both ids at -1.
            switch (mainMaterial)
            {
                case eMaterial.MATERIAL_CONCRETE:
                    switch (iRanAnim)
                    {
                        case 1:
                            dAnimSetID = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL);
                            dAnimID = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL);
                            break;
                        case 2:
                            dAnimSetID = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_2);
                            dAnimID = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_2);
                            break;
                        case 3:
                            dAnimSetID = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_3);
                            dAnimID = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_NORM_WALL_3);
                            break;

                    }
                    break;
                case eMaterial.MATERIAL_STEEL:
                    switch (iRanAnim)
                    {
                        case 1:
                            dAnimSetID = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL);
                            dAnimID = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL);
                            break;
                        case 2:
                            dAnimSetID = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL_2);
                            dAnimID = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL_2);
                            break;
                        case 3:
                            dAnimSetID = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL_3);
                            dAnimID = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_XTILE_1_IND_WALL_3);
                            break;

                    }
                    break;
            }

            float fLocalOffsetX = 0.0f;

            // The middle quad is trimmed by 0.5 on each end that has a normal cap and shifted away
            // from that end. With a 10-wide box, a normal left end and a spiked right end, the
            // quad becomes 9.5 wide, centred at +0.25, and spans -4.5 to 5.
            if ((leftEdgePart == eEdges.EDGE_NORMAL) && (rightEdgePart != eEdges.EDGE_NORMAL))
            {
                fLocalOffsetX = 0.25f;
                iWidth -= 0.5f;
            }
            else if ((leftEdgePart != eEdges.EDGE_NORMAL) && (rightEdgePart == eEdges.EDGE_NORMAL))
            {
                fLocalOffsetX = -0.25f;
                iWidth -= 0.5f;
            }
            else if ((leftEdgePart == eEdges.EDGE_NORMAL) && (rightEdgePart == eEdges.EDGE_NORMAL))
            {
                // With normal caps on both ends, 1 unit is trimmed and the quad stays centred; a
                // 10-wide box gets a 9-wide quad spanning -4.5 to 4.5 between the two caps.
                iWidth -= 1;
            }

            //Create Render Quad
            //Base Quad which owns the render and physics data
            //render Quad for the Render layer
            m_pMiddleQuad = itlRenderQuad.createInstance(iWidth, iDepth, (byte)dAnimSetID, (byte)dAnimID, true/*bUpdateBucket*/, 0u, false);
            m_pMiddleQuad.setOffsetX(fLocalOffsetX);

            pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()].AddRenderObject(m_pMiddleQuad, pLevel);

            m_pMiddleQuad.Layer = pLevel.getPhysicsLayerIndex();
            m_pMiddleQuad.UpdateBucket();

            // The middle quad follows the middle fixture, the same one that normal caps attach to.
            m_pMiddleQuad.CommandAttachShape(m_pMiddleShape);

            m_pMiddleQuad.U1 = 0f;
            // The texture repeats once every 6 units of quad width: a 9-wide quad gets U2 = 1.5,
            // so the wall tiles instead of stretching.
            m_pMiddleQuad.U2 = m_pMiddleQuad.getWidth() / 6.0f;
            m_pMiddleQuad.V1 = 0f;
            m_pMiddleQuad.V2 = 1f;
            m_pMiddleQuad.onUVsChanged();

            // The edges come after the middle because they need m_fMiddleQuadWidthHalf and, for
            // normal ends, m_pMiddleShape.
            CreateLeft(parentEditor, leftEdgePart, mainMaterial, iRanAnim);
            CreateRight(parentEditor, rightEdgePart, mainMaterial, iRanAnim);

            Vector2 pPos = Vector2.Zero;

            // The body data is built with a null owner and 0, passed to SetupBody with a zero
            // vector and zero angle, then released; the body's pose was already set by CreateBody.
            itlPhysicsBodyData pPhysicsData = itlPhysicsBodyData.createInstance((itlPhysicsBody)null, (uint)0);

            itlPhysicsBody.SetupBody(pLevel, m_pBodyMain, pPos, 0, pPhysicsData, true);

            //cleanup
            itlUtil.SAFE_DELETE(pPhysicsData);
            pPhysicsData = null;
        }

        private void CreateRight(dcLevelEditor parentEditor, eEdges rightEdgePart, eMaterial mainMaterial, int iRanAnim)
        {
            itlPhysicsLevel pLevel = parentEditor.GetLevel();

            //Right
            if (rightEdgePart != eEdges.EDGE_NORMAL)
            {
                FixedArray8<Vector2> pVerts = new FixedArray8<Vector2>();
                Vector2 pLocalOffset = new Vector2(0.0f, 0.0f);

                if (rightEdgePart == eEdges.EDGE_SPIKE)
                {
                    pVerts[0] = new Vector2(-0.5f, 1.0f);
                    pVerts[2] = new Vector2(0.5f, 0.0f);
                    pVerts[1] = new Vector2(-0.5f, -1.0f);

                    pLocalOffset.X = -m_fMiddleQuadWidthHalf - 0.5f;
                }
                else if (rightEdgePart == eEdges.EDGE_WEDGE)
                {
                    pVerts[0] = new Vector2(-1.0f, 1.0f);
                    pVerts[2] = new Vector2(1.0f, 1.0f);
                    pVerts[1] = new Vector2(-1.0f, -1.0f);

                    pLocalOffset.X = -m_fMiddleQuadWidthHalf - 1.0f;
                }

                itlPhysicsShapeData pEdgeShapeData = new itlPhysicsShapeData();
                pEdgeShapeData.MaterialIndex = (byte)mainMaterial;
                pEdgeShapeData.Active = false;
                FixtureDef pFixture = itlPhysicsShape.createPolygonDef(pLevel, 3, pVerts, pEdgeShapeData, 1.0f, true, pLocalOffset);

                //cleanup
                itlUtil.SAFE_DELETE(pEdgeShapeData);
                pEdgeShapeData = null;


                m_pRightShape = m_pBodyMain.CreateFixture(pFixture);

                itlUtil.SAFE_DELETE(pFixture);
                pFixture = null;
            }

            //animation constants here
            int dAnimSetID = -1;
            int dAnimID = -1;
            GetEdgeAnim(ref dAnimSetID, ref dAnimID, rightEdgePart, mainMaterial, iRanAnim);

            float fOffsetX = 0.0f;
            float fOffsetY = 0.0f;
            float iWidth = 0.0f;
            float iDepth = 3.0f;

            if (rightEdgePart == eEdges.EDGE_NORMAL)
            {
                fOffsetX = m_fMiddleQuadWidthHalf - 0.25f;
                iWidth = 0.5f;
            }
            else if (rightEdgePart == eEdges.EDGE_SPIKE)
            {
                fOffsetX = 0.165f;
                iWidth = 1.0f;
            }
            else if (rightEdgePart == eEdges.EDGE_WEDGE)
            {
                fOffsetX = 0.333f;
                fOffsetY = -0.333f;
                iWidth = 2.0f;
            }

            m_pRightQuad = itlRenderQuad.createInstance(iWidth, iDepth, (byte)dAnimSetID, (byte)dAnimID, true/*bUpdateBucket*/, 0u, false);
            m_pRightQuad.setOffsetX(fOffsetX);
            m_pRightQuad.setOffsetY(fOffsetY);

            pLevel.m_pLayerList[pLevel.getPhysicsLayerIndex()].AddRenderObject(m_pRightQuad, pLevel);

            m_pRightQuad.Layer = pLevel.getPhysicsLayerIndex();
            m_pRightQuad.UpdateBucket();

            if (rightEdgePart == eEdges.EDGE_NORMAL)
            {
                m_pRightQuad.CommandAttachShape(m_pMiddleShape);
            }
            else
            {
                m_pRightQuad.CommandAttachShape(m_pRightShape);
            }
        }

        /// <summary>
        /// Returns a world-space axis-aligned box that covers every vertex of every fixture on the
        /// body, taken from the body's current transform.
        /// </summary>
        public Box2D.XNA.AABB GetBounds()
        {
            AABB c;

            c = new Box2D.XNA.AABB();

            FixedArray8<Vector2> pVertices;

            // Get the Center
            Transform pTransform = m_pBodyMain._xf;

            // The box starts as a point at the body origin, so the result always contains the
            // origin as well as the vertices.
            c.lowerBound = pTransform.Position;
            c.upperBound = pTransform.Position;
            PolygonShape pPolygonShape;

            // Get min/maxes
            for (Fixture pFixture = m_pBodyMain._fixtureList; pFixture != null; pFixture = pFixture.GetNext())
            {
                // Get the Verts
                pPolygonShape = pFixture.GetShape() as PolygonShape;
                pVertices = pPolygonShape._vertices;

                // determine bounds based on verts
                int iMax = pPolygonShape.GetVertexCount();

                for (int i = 0; i < iMax; ++i)
                {
                    // Local vertices are moved into world space with the body transform before the
                    // min and max tests.
                    Vector2 v = MathUtils.Multiply(ref pTransform, pVertices[i]);

                    if (v.X <= c.lowerBound.X)
                        c.lowerBound.X = v.X;

                    if (v.Y <= c.lowerBound.Y)
                        c.lowerBound.Y = v.Y;

                    if (v.X >= c.upperBound.X)
                        c.upperBound.X = v.X;

                    if (v.Y >= c.upperBound.Y)
                        c.upperBound.Y = v.Y;
                }
            }

            return c;
        }

        /// <summary>
        /// Records the current body position and angle so that Restore can rebuild the frame at
        /// this pose later.
        /// </summary>
        public void Backup()
        {
            m_vSavedPos = m_pBodyMain.GetPosition();
            m_fSavedAngle = m_pBodyMain.GetAngle();
        }

        /// <summary>
        /// Clears the part references and rebuilds the frame at the pose saved by Backup with the
        /// current type fields; before any Backup call that pose is the origin at angle 0.
        /// </summary>
        public void Restore()
        {
            m_pBodyMain = null;
            m_pLeftShape = null;
            m_pMiddleShape = null;
            m_pRightShape = null;
            m_pLeftQuad = null;
            m_pMiddleQuad = null;
            m_pRightQuad = null;

            CreateMiddle(m_parentEditor, m_eLeft, m_eMiddle, m_eRight, m_eMaterial, m_iRanAnim, m_vSavedPos, m_fSavedAngle);
        }
        
        /// <summary>
        /// Rounds a length down to the nearest middle width from 6 to 20 in steps of 2: 13.9 gives
        /// 12, 25 gives 20 and 3 gives 6. Its thresholds match GetMiddleLength, so both must be
        /// changed together.
        /// </summary>
        public static float GetMiddleLengthRound( float length )
        {
            if(length >= 20.0f)
            {
                return 20.0f;
            }
            else if(length >= 18.0f)
            {
                return 18.0f;
            }
            else if(length >= 16.0f)
            {
                return 16.0f;
            }
            else if(length >= 14.0f)
            {
                return 14.0f;
            }
            else if(length >= 12.0f)
            {
                return 12.0f;
            }
            else if(length >= 10.0f)
            {
                return 10.0f;
            }
            else if(length >= 8.0f)
            {
                return 8.0f;
            }

            return 6.0f;
        }

        /// <summary>
        /// Maps a length to the middle size with the same thresholds as GetMiddleLengthRound, e.g.
        /// 13.9 gives MIDDLE_TWELVE; lengths below 8 give MIDDLE_SIX and 20 or more give
        /// MIDDLE_TWENTY.
        /// </summary>
        public static eMiddle GetMiddleLength(float length)
        {
            if(length >= 20.0f)
            {
                return eMiddle.MIDDLE_TWENTY;
            }
            else if(length >= 18.0f)
            {
                return eMiddle.MIDDLE_EIGHTEEN;
            }
            else if(length >= 16.0f)
            {
                return eMiddle.MIDDLE_SIXTEEN;
            }
            else if(length >= 14.0f)
            {
                return eMiddle.MIDDLE_FOURTEEN;
            }
            else if(length >= 12.0f)
            {
                return eMiddle.MIDDLE_TWELVE;
            }
            else if(length >= 10.0f)
            {
                return eMiddle.MIDDLE_TEN;
            }
            else if(length >= 8.0f)
            {
                return eMiddle.MIDDLE_EIGHT;
            }
            return eMiddle.MIDDLE_SIX;
        }
        
        /// <summary>
        /// Sets the middle size from a dragged length and rebuilds the frame at the given pos and
        /// rAngle rather than the body's current pose, so a paint drag can move and resize the
        /// frame in one call.
        /// </summary>
        public void ChangePaintScale(float length, Vector2 pos, float rAngle)
        {
            m_eMiddle = GetMiddleLength(length);

            itlPhysicsLevel pLevel = m_parentEditor.GetLevel();

            pLevel.RemoveBody(m_pBodyMain);
            m_pBodyMain = null;
            m_pLeftShape = null;
            m_pMiddleShape = null;
            m_pRightShape = null;
            m_pLeftQuad = null;
            m_pMiddleQuad = null;
            m_pRightQuad = null;

            CreateMiddle(m_parentEditor, m_eLeft, m_eMiddle, m_eRight, m_eMaterial, m_iRanAnim, pos, rAngle);
        }

        /// <summary>
        /// Switches between concrete and steel and rebuilds the frame at its current pose, carrying
        /// each quad's tint across the rebuild.
        /// </summary>
        public void ChangeMaterial()
        {
            // Nine bytes hold three RGB tints: indices 0 to 2 for the left quad, 3 to 5 for the
            // middle and 6 to 8 for the right.
            byte[] savedColor = new byte[9];

            //save the tint
            if (m_pLeftQuad != null)
            {
                for (int i = 0; i < 3; ++i)
                {
                    savedColor[i] = m_pLeftQuad.m_rMaterial.m_rColour[i];
                }
            }

            for (int i = 0; i < 3; ++i)
            {
                // The middle quad is read without a null check, unlike the edge quads.
                savedColor[i + 3] = m_pMiddleQuad.m_rMaterial.m_rColour[i];
            }

            if (m_pRightQuad != null)
            {
                for (int i = 0; i < 3; ++i)
                {
                    savedColor[i + 6] = m_pRightQuad.m_rMaterial.m_rColour[i];
                }
            }


            //change its material
            if (m_eMaterial == eMaterial.MATERIAL_CONCRETE)
            {
                // Concrete becomes steel and steel becomes concrete.
                m_eMaterial = eMaterial.MATERIAL_STEEL;
            }
            else if (m_eMaterial == eMaterial.MATERIAL_STEEL)
            {
                m_eMaterial = eMaterial.MATERIAL_CONCRETE;
            }

            //recreate
            itlPhysicsLevel pLevel = m_parentEditor.GetLevel();
            // The pose is read before RemoveBody takes the body out of the level.
            Vector2 p = m_pBodyMain.GetPosition();
            float angle = m_pBodyMain.GetAngle();

            pLevel.RemoveBody(m_pBodyMain);
            m_pBodyMain = null;
            m_pLeftShape = null;
            m_pMiddleShape = null;
            m_pRightShape = null;
            m_pLeftQuad = null;
            m_pMiddleQuad = null;
            m_pRightQuad = null;

            // The new quads receive new animations for the toggled material, under the same
            // variant as before.
            CreateMiddle(m_parentEditor, m_eLeft, m_eMiddle, m_eRight, m_eMaterial, m_iRanAnim, p, angle);

            //restore the tint
            if (m_pLeftQuad != null)
            {
                // Saved bytes are written back into the new quads' material colour arrays in the
                // same 0-3-6 layout.
                for (int i = 0; i < 3; ++i)
                {
                    m_pLeftQuad.m_rMaterial.m_rColour[i] = savedColor[i];
                }
            }

            for (int i = 0; i < 3; ++i)
            {
                m_pMiddleQuad.m_rMaterial.m_rColour[i] = savedColor[i+3];
            }

            if (m_pRightQuad != null)
            {
                for (int i = 0; i < 3; ++i)
                {
                    m_pRightQuad.m_rMaterial.m_rColour[i] = savedColor[i + 6];
                }
            }
        }

        /// <summary>
        /// Changes the left edge type and rebuilds at the current pose. Both edge tints are saved
        /// first; after the rebuild ChangeSelected highlights all quads, and the saved tints are
        /// then put back on the edges, so only the middle shows the highlight.
        /// </summary>
        public void ChangeLeftEdge(eEdges leftEdge)
        {
            m_eLeft = leftEdge;

            //save the right edges tint
            byte[] savedColor = new byte[3];
            // Holds the left quad's tint, while savedColor holds the right quad's tint.
            byte[] savedColorLe = new byte[3];
            for (int i = 0; i < 3; ++i)
            {
                savedColor[i] = m_pRightQuad.m_rMaterial.m_rColour[i];
            }

            for (int i = 0; i < 3; ++i)
            {
                savedColorLe[i] = m_pLeftQuad.m_rMaterial.m_rColour[i];
            }

            //recreate
            itlPhysicsLevel pLevel = m_parentEditor.GetLevel();
            // The pose is read before RemoveBody takes the body out of the level.
            Vector2 p = m_pBodyMain.GetPosition();
            float angle = m_pBodyMain.GetAngle();

            pLevel.RemoveBody(m_pBodyMain);
            m_pBodyMain = null;
            m_pLeftShape = null;
            m_pMiddleShape = null;
            m_pRightShape = null;
            m_pLeftQuad = null;
            m_pMiddleQuad = null;
            m_pRightQuad = null;

            CreateMiddle(m_parentEditor, m_eLeft, m_eMiddle, m_eRight, m_eMaterial, m_iRanAnim, p, angle);

            // Highlights all three new quads unless the tutorial guard in ChangeSelected returns
            // early.
            ChangeSelected();

            //restore the right edge tint
            savedColor.CopyTo(m_pRightQuad.m_rMaterial.m_rColour, 0);
            m_pRightQuad.Mesh.setRenderColorData(m_pRightQuad.m_rMaterial.m_rColour);

            savedColorLe.CopyTo(m_pLeftQuad.m_rMaterial.m_rColour, 0);
            m_pLeftQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
        }

        /// <summary>
        /// Same sequence as ChangeLeftEdge for the right edge: save both edge tints, rebuild at the
        /// current pose, highlight, then put the edge tints back.
        /// </summary>
        public void ChangeRightEdge(eEdges rightEdge)
        {
            m_eRight = rightEdge;

            //save the right edges tint
            byte[] savedColor = new byte[3];
            byte[] savedColorLe = new byte[3];
            for (int i = 0; i < 3; ++i)
            {
                savedColor[i] = m_pRightQuad.m_rMaterial.m_rColour[i];
            }

            for (int i = 0; i < 3; ++i)
            {
                savedColorLe[i] = m_pLeftQuad.m_rMaterial.m_rColour[i];
            }

            //recreate
            itlPhysicsLevel pLevel = m_parentEditor.GetLevel();
            // The pose is read before RemoveBody takes the body out of the level.
            Vector2 p = m_pBodyMain.GetPosition();
            float angle = m_pBodyMain.GetAngle();

            pLevel.RemoveBody(m_pBodyMain);
            m_pBodyMain = null;
            m_pLeftShape = null;
            m_pMiddleShape = null;
            m_pRightShape = null;
            m_pLeftQuad = null;
            m_pMiddleQuad = null;
            m_pRightQuad = null;

            CreateMiddle(m_parentEditor, m_eLeft, m_eMiddle, m_eRight, m_eMaterial, m_iRanAnim, p, angle);

            // Highlights all three new quads unless the tutorial guard in ChangeSelected returns
            // early.
            ChangeSelected();

            //restore the right edge tint
            savedColor.CopyTo(m_pRightQuad.m_rMaterial.m_rColour, 0);
            m_pRightQuad.Mesh.setRenderColorData(m_pRightQuad.m_rMaterial.m_rColour);

            savedColorLe.CopyTo(m_pLeftQuad.m_rMaterial.m_rColour, 0);
            m_pLeftQuad.Mesh.setRenderColorData(m_pLeftQuad.m_rMaterial.m_rColour);
        }


        /// <summary>
        /// Adds the byte count of one Save record: the fixed 8 plus three floats of 4 bytes each,
        /// so 20 in all. It must stay in step with the writes in Save.
        /// </summary>
        public void SaveSize(ref uint iSize)
        {
            iSize += 8;

            iSize += (uint)((sizeof(float)) * 3);
        }

        /// <summary>
        /// Writes left edge, middle, right edge and material as one byte each, then the variant,
        /// then position X, Y and angle read live from the body. Load reads the fields back in this
        /// exact order, and a null file writes nothing.
        /// </summary>
        public void Save(FileIO pFile)
        {
            if (pFile != null)
            {
                pFile.writeByte((byte)m_eLeft);
                pFile.writeByte((byte)m_eMiddle);
                pFile.writeByte((byte)m_eRight);
                pFile.writeByte((byte)m_eMaterial);
                pFile.writeInt((uint)m_iRanAnim);
                pFile.writeFloat(m_pBodyMain.GetPosition().X);
                pFile.writeFloat(m_pBodyMain.GetPosition().Y);
                pFile.writeFloat(m_pBodyMain.GetAngle());
            }
        }

        /// <summary>
        /// Reads one record in the order Save wrote it and builds a frame through createInstance;
        /// returns null when the file is null.
        /// </summary>
        public static dcLeFrame Load(FileIO pFile, dcLevelEditor parentEditor)
        {
            dcLeFrame me = null;

            if (pFile != null)
            {
                eEdges leftEdge = (eEdges)pFile.readByte();
                eMiddle middlePart = (eMiddle)pFile.readByte();
                eEdges rightEdge = (eEdges)pFile.readByte();
                eMaterial mainMaterial = (eMaterial)pFile.readByte();
                // The stored variant is read to advance past it but is not passed on;
                // createInstance draws a new variant.
                pFile.readInt();
                float x = pFile.readFloat();
                float y = pFile.readFloat();
                float angle = pFile.readFloat();

                // createInstance rebuilds the body, fixtures and quads at the loaded position and
                // angle.
                me = createInstance(parentEditor, leftEdge, middlePart, rightEdge, mainMaterial, new Vector2(x, y), angle);
            }

            return me;
        }

        /// <summary>
        /// Sets the cap animation set and id from edge type, material and variant 1 to 3; if no
        /// case matches, both ref values keep what the caller passed in, which CreateLeft and
        /// CreateRight set to -1.
        /// </summary>
        private void GetEdgeAnim(ref int iSetId, ref int iId, eEdges edgePart, eMaterial mainMaterial, int iRanAnim)
        {
            switch (edgePart)
            {
                case eEdges.EDGE_NORMAL:
                    switch (mainMaterial)
                    {
                        case eMaterial.MATERIAL_CONCRETE:
                            switch (iRanAnim)
                            {
                                case 1:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP);
                                    break;
                                case 2:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_2);
                                    break;
                                case 3:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_3);
                                    break;
                            }
                            break;
                        case eMaterial.MATERIAL_STEEL:
                            switch (iRanAnim)
                            {
                                case 1:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP);
                                    break;
                                case 2:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_2);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_2);
                                    break;
                                case 3:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_3);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_CAP_3);
                                    break;
                            }
                            break;
                    }
                    break;
                case eEdges.EDGE_SPIKE:
                    switch (mainMaterial)
                    {
                        case eMaterial.MATERIAL_CONCRETE:
                            switch (iRanAnim)
                            {
                                case 1:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_90);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_90);
                                    break;
                                case 2:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_90_2);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_90_2);
                                    break;
                                case 3:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_90_3);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_NORM_CAP_90_3);
                                    break;
                            }
                            break;
                        case eMaterial.MATERIAL_STEEL:
                            switch (iRanAnim)
                            {
                                case 1:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_90_CAP);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_90_CAP);
                                    break;
                                case 2:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_90_CAP_2);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_90_CAP_2);
                                    break;
                                case 3:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_90_CAP_3);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_90_CAP_3);
                                    break;
                            }
                            break;
                    }
                    break;
                case eEdges.EDGE_WEDGE:
                    switch (mainMaterial)
                    {
                        case eMaterial.MATERIAL_CONCRETE:
                            switch (iRanAnim)
                            {
                                case 1:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_WEDGE_CAP);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_WEDGE_CAP);
                                    break;
                                case 2:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_WEDGE_CAP_2);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_WEDGE_CAP_2);
                                    break;
                                case 3:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_WEDGE_CAP_3);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_WEDGE_CAP_3);
                                    break;
                            }
                            break;
                        case eMaterial.MATERIAL_STEEL:
                            switch (iRanAnim)
                            {
                                case 1:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_WEDGE_CAP);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_WEDGE_CAP);
                                    break;
                                case 2:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_WEDGE_CAP_2);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_WEDGE_CAP_2);
                                    break;
                                case 3:
                                    iSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_IND_WEDGE_CAP_3);
                                    iId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_IND_WEDGE_CAP_3);
                                    break;
                            }
                            break;
                    }
                    break;
            }
        }
    }
}
