/*
 * A rectangle read from a FileIO stream (centre, size and a numeric name) used to act on the
 * physics bodies it overlaps: putting them to sleep, waking them, or passing each to the level's
 * BoundaryViolated. Each action clears the shared body list, refills it through findBodies and
 * then walks it, so the list only holds the result of the latest query.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Box2D.XNA;


namespace Implode
{
  public class itlPhysicsRegion
  {
    Vector2					    m_vPosition = new Vector2(0, 0);
    Vector2					    m_vSize = new Vector2(0, 0);
    uint					      m_sName;

    List<Body>				  m_pListOfBodies = new List<Body>();
    
    AABB					      m_tempBounds = new AABB();

    private itlPhysicsRegion()
    {
    }

    ~itlPhysicsRegion()
    {
      m_pListOfBodies = null;
    }

    public Vector2 Position
    {
      get { return m_vPosition; }
    }

    public Vector2 Size
    {
      get { return m_vSize; }
    }

    public uint Name
    {
      get { return m_sName; }
    }

    public static itlPhysicsRegion createInstance(FileIO pFile)
    {
      itlPhysicsRegion returnMe = new itlPhysicsRegion();
      if (returnMe == null)
      {
        return null;
      }

      returnMe.m_vPosition.X = pFile.readFloat();
      returnMe.m_vPosition.Y = pFile.readFloat();
      returnMe.m_vSize.X = pFile.readFloat();
      returnMe.m_vSize.Y = pFile.readFloat();
      // The region name is stored as a number, not text.
      returnMe.m_sName = pFile.readInt();

      return returnMe;
    }

    public void sleepBodies(itlPhysicsLevel pLevel)
    {
      m_pListOfBodies.Clear();

      findBodies(pLevel);

      if (m_pListOfBodies != null)
      {
        int size = m_pListOfBodies.Count;
        for (int i = 0; i < size; ++i)
        {
          m_pListOfBodies[i].SetAwake(false);
        }
      }
    }

    public void wakeBodies(itlPhysicsLevel pLevel)
    {
      m_pListOfBodies.Clear();

      findBodies(pLevel);

      if (m_pListOfBodies != null)
      {
        int size = m_pListOfBodies.Count;
        for (int i = 0; i < size; ++i)
        {
          m_pListOfBodies[i].SetAwake(true);
        }
      }
    }

    public void removeBodies(itlPhysicsLevel pLevel)
    {
      m_pListOfBodies.Clear();
      
      findBodies(pLevel);

      if (m_pListOfBodies != null)
      {
        int	size = m_pListOfBodies.Count;
        for (int i = 0; i < size; ++i)
        {
          // The level decides what a violation does to each body found inside the region.
          pLevel.BoundaryViolated(m_pListOfBodies[i]);
        }
      }
    }

    public void findBodies(itlPhysicsLevel pLevel)
    {
      AABB aabb = new AABB();

      // Position is the centre, so the bounds reach half the size each way; position (10, 4) with
      // size (6, 2) gives (7, 3) to (13, 5).
      aabb.lowerBound = new Vector2(m_vPosition.X - m_vSize.X / 2.0f, m_vPosition.Y - m_vSize.Y / 2.0f);
      aabb.upperBound = new Vector2(m_vPosition.X + m_vSize.X / 2.0f, m_vPosition.Y + m_vSize.Y / 2.0f);
      
      const int MAX_COUNT = 50;
      int iShapeCount = 0;
      // At most 50 fixtures are collected per query; once full, the callback returns false, which
      // makes QueryAABB stop, so fixtures beyond that are never seen.
      Fixture[] shapes = new Fixture[MAX_COUNT];	
      Func<Fixture, bool> regFunc = delegate(Fixture found)
      {
        if (iShapeCount < MAX_COUNT)
        {
          shapes[iShapeCount] = found;
          ++iShapeCount;
          return true;
        }
        return false;
      };

      pLevel.World.QueryAABB(regFunc, ref aabb);

      if (shapes != null)
      {
        Body pBody;
        AABB shapeBounds;

        for (int iShapeIndex = 0; iShapeIndex < iShapeCount; ++iShapeIndex)
        {
          if (shapes[iShapeIndex] == null)
          {
            return;
          }

          pBody = shapes[iShapeIndex].GetBody();
          if (pBody != null)
          {
            // The world query matches on broad-phase boxes, so each fixture's exact bounds are
            // recomputed from its body's transform and tested again; Contains stops a body with
            // several fixtures from being listed twice.
            shapes[iShapeIndex].GetShape().ComputeAABB(out shapeBounds, ref pBody._xf);
            if (shapeBounds.lowerBound.X <= aabb.upperBound.X && shapeBounds.upperBound.X >= aabb.lowerBound.X &&
                shapeBounds.lowerBound.Y <= aabb.upperBound.Y && shapeBounds.upperBound.Y >= aabb.lowerBound.Y &&
                !m_pListOfBodies.Contains(pBody))
            {
              m_pListOfBodies.Add(pBody);
            }
          }
        }
      }
    }
  }
}
