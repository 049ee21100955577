using Microsoft.Xna.Framework;
using Box2D.XNA;

namespace Implode
{
	/// <summary>
	/// Kod fizyki złączek w grze Implode.<br />
	/// Code of the joint physics in Implode game.<br />
	/// </summary>

	public class itlPhysicsJoint{
		/// <summary>
		/// Only the static members are meant to be used, so no instance is ever created.
		/// </summary>
		private itlPhysicsJoint(){
		}
		~itlPhysicsJoint (){
		}
		/// <summary>
		/// Wczytuje złączkę z pliku.<br />
		/// Loads a joint from a file.<br />
		/// </summary>
		/// <param name="pFile">The uchwyt pliku do wczytania.<br />The file handle.</param>
		/// <param name="pLevel">The poziom.<br />The level.</param>
		public static Joint load(FileIO pFile, itlPhysicsLevel pLevel){
			Joint a_joint = null;
			JointType eJTType;
			Body pBody1, pBody2;
			int iIndex1, iIndex2;
			bool bCollideConnected;

			// Record layout: a type byte, two short body indices, a collide flag, then fields that
			// depend on the type. The read order must match the level file exactly.
			eJTType = (JointType)pFile.readByte();

			iIndex1 = pFile.readShort();
			iIndex2 = pFile.readShort();
			bCollideConnected = pFile.readBool();
			pBody1 = pLevel.GetBody(iIndex1);
			pBody2 = pLevel.GetBody(iIndex2);
			// A joint needs two distinct bodies that exist in the level. Otherwise null is
			// returned and the type-specific fields are not read.
			if(pBody1 == null || pBody2 == null || pBody1 == pBody2){
				return a_joint;
			}

			float x1, y1;
			// A type with no case here yields null after only the common header has been read.
			switch(eJTType){
			case JointType.Distance:
				Vector2 vAnchor1, vAnchor2;
				float flFrequencyHz, flDampingRatio;

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				vAnchor1 = new Vector2(x1, y1);

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				vAnchor2 = new Vector2(x1, y1);

				flFrequencyHz = pFile.readFloat();
				flDampingRatio = pFile.readFloat();

				DistanceJointDef p_def1 = new DistanceJointDef();
				p_def1.Initialize(pBody1, pBody2, vAnchor1, vAnchor2);
				p_def1.collideConnected = bCollideConnected;
				p_def1.dampingRatio = flDampingRatio;
				p_def1.frequencyHz = flFrequencyHz;

				a_joint = pLevel.CreateJoint(p_def1);
				break;
			case JointType.Revolute:
				float fLowerAngle, fUpperAngle;
				float fMotorSpeed, fMaxMotorTorque;
				bool bEnableMotor;
				Vector2 vAnchor;

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				vAnchor = new Vector2(x1, y1);

				fLowerAngle = pFile.readFloat();
				fUpperAngle = pFile.readFloat();

				fMotorSpeed = pFile.readFloat();
				fMaxMotorTorque = pFile.readFloat();
				bEnableMotor = pFile.readBool();

				RevoluteJointDef p_def2 = new RevoluteJointDef();
				p_def2.Initialize(pBody1, pBody2, vAnchor);
				p_def2.collideConnected = bCollideConnected;
				// Equal lower and upper values mean no limit. For example, 0 and 0 leave the limit
				// off.
				if(fLowerAngle != fUpperAngle){
					p_def2.enableLimit = true;
					p_def2.lowerAngle = fLowerAngle;
					p_def2.upperAngle = fUpperAngle;
				}
				// A zero max torque keeps the motor off, whatever the stored enable flag says.
				if(fMaxMotorTorque != 0.0f){
					p_def2.enableMotor = bEnableMotor;
					p_def2.motorSpeed = fMotorSpeed;
					p_def2.maxMotorTorque = fMaxMotorTorque;
				}

				a_joint = pLevel.CreateJoint(p_def2);
				break;
			case JointType.Prismatic:
				Vector2 v1AnchorA, v1Anchor, v1Axis;
				float f1LowerAngle, f1UpperAngle;
				float f1MotorSpeed, f1MaxMotorTorque;
				bool b1EnableMotor;

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				v1AnchorA = new Vector2(x1, y1);

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				v1Anchor = new Vector2(x1, y1);

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				v1Axis = new Vector2(x1, y1);

				f1LowerAngle = pFile.readFloat();
				f1UpperAngle = pFile.readFloat();

				f1MotorSpeed = pFile.readFloat();
				f1MaxMotorTorque = pFile.readFloat();
				b1EnableMotor = pFile.readBool();
				
				PrismaticJointDef p_def3 = new PrismaticJointDef();
				p_def3.Initialize(pBody1, pBody2, v1Anchor, v1Axis);
				// These anchors must be set after Initialize, which sets both from v1Anchor.
				// Anchor A then takes its own world point, converted with body 1's current pose.
				p_def3.localAnchorA = pBody1.GetLocalPoint(v1AnchorA);
				p_def3.localAnchorB = pBody2.GetLocalPoint(v1Anchor);
				p_def3.collideConnected = bCollideConnected;
				// The two stored values are used as translations along the axis, not as angles.
				if(f1LowerAngle != f1UpperAngle){
					p_def3.enableLimit = true;
					p_def3.lowerTranslation = f1LowerAngle;
					p_def3.upperTranslation = f1UpperAngle;
				}
				if(f1MaxMotorTorque != 0.0f){
					p_def3.enableMotor = b1EnableMotor;
					p_def3.motorSpeed = f1MotorSpeed;
					// The stored torque value is applied as the prismatic motor's maximum force.
					p_def3.maxMotorForce = f1MaxMotorTorque;
				}

				a_joint = pLevel.CreateJoint(p_def3);
				break;
			case JointType.Pulley:
				Vector2 vAnchor1p1, vAnchor2p2, vAxis1, vAxis2;
				float flRatio;

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				vAnchor1p1 = new Vector2(x1, y1);

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				vAnchor2p2 = new Vector2(x1, y1);

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				vAxis1 = new Vector2(x1, y1);

				x1 = pFile.readFloat();
				y1 = pFile.readFloat();
				vAxis2 = new Vector2(x1, y1);

				flRatio = pFile.readFloat();

				PulleyJointDef p_def4 = new PulleyJointDef();
				// The four points are stored in the order Initialize takes them, and the ratio
				// comes last.
				p_def4.Initialize(pBody1, pBody2, vAnchor1p1, vAnchor2p2, vAxis1, vAxis2, flRatio);
				p_def4.collideConnected = bCollideConnected;

				a_joint = pLevel.CreateJoint(p_def4);
				break;
			case JointType.Gear:
				float flGroundBody;
				GearJointDef p_def5 = new GearJointDef();

				// This float becomes the gear ratio.
				flGroundBody = pFile.readFloat();

				p_def5.bodyA = pBody1;
				p_def5.bodyB = pBody2;
				p_def5.collideConnected = bCollideConnected;
				// Each body's most recently attached joint is geared, so those joints must be
				// created first. A body with no joints makes GetJointList() return null, and this
				// line throws.
				p_def5.joint1 = pBody1.GetJointList().Joint;
				p_def5.joint2 = pBody2.GetJointList().Joint;
				p_def5.ratio = flGroundBody;

				a_joint = pLevel.CreateJoint(p_def5);
				break;
			}

			return a_joint;
		}
		/// <summary>
		/// Dodaje złączkę do poziomu.<br />
		/// Adds a joint to the level.<br />
		/// Distance joint.
		/// </summary>
		/// <param name="pBody1">The pierwsze ciało.<br />The first body.</param>
		/// <param name="pBody2">The drugie ciało.<br />The second body.</param>
		/// <param name="bCollideConnected">The bita się ciała połączone.<br />The collide connected bodies.</param>
		/// <param name="vAnchor1">The pierwsza zacumowana pozycja.<br />The first anchor position.</param>
		/// <param name="vAnchor2">The druga zacumowana pozycja.<br />The second anchor position.</param>
		/// <param name="fDampingRatio">The tłumienie ratio.<br />The damping ratio.</param>
		/// <param name="fFrequencyHz">The frequency hz.<br />The frequency Hz.</param>
		/// <param name="pLevel">The poziom.<br />The level.</param>
		public static Joint AddDistance(Body pBody1, Body pBody2, bool bCollideConnected, Vector2 vAnchor1,Vector2 vAnchor2, float fDampingRatio, float fFrequencyHz, itlPhysicsLevel pLevel){
			DistanceJointDef p_def = new DistanceJointDef();
			p_def.Initialize(pBody1, pBody2, vAnchor1, vAnchor2);
			p_def.collideConnected = bCollideConnected;
			p_def.dampingRatio = fDampingRatio;
			p_def.frequencyHz = fFrequencyHz;

			return pLevel.CreateJoint(p_def);
		}
		/// <summary>
		/// Dodaje wahadło do poziomu.<br />
		/// Adds a pendulum to the level.<br />
		/// Revolute joint.
		/// </summary>
		/// <param name="pBody1">The pierwsze ciało.<br />The first body.</param>
		/// <param name="pBody2">The drugie ciało.<br />The second body.</param>
		/// <param name="bCollideConnected">The bita się ciała połączone.<br />The collide connected bodies.</param>
		/// <param name="vAnchor">The zacumowana pozycja.<br />The anchor position.</param>
		/// <param name="fLowerAngle">The niższy kąt.<br />The lower angle.</param>
		/// <param name="fUpperAngle">The górny kąt.<br />The upper angle.</param>
		/// <param name="fMotorSpeed">The prędkość silnika.<br />The motor speed.</param>
		/// <param name="fMaxMotorTorque">The maksymalny moment silnika.<br />The maximum motor torque.</param>
		/// <param name="pLevel">The poziom.<br />The level.</param>
		public static Joint AddRevolute(Body pBody1, Body pBody2, bool bCollideConnected, Vector2 vAnchor, float fLowerAngle, float fUpperAngle, float fMotorSpeed, float fMaxMotorTorque, itlPhysicsLevel pLevel){
			RevoluteJointDef p_def = new RevoluteJointDef();
			p_def.Initialize(pBody1, pBody2, vAnchor);
			p_def.collideConnected = bCollideConnected;
			if(fLowerAngle != fUpperAngle){
				p_def.enableLimit = true;
				p_def.lowerAngle = fLowerAngle;
				p_def.upperAngle = fUpperAngle;
			}
			// Unlike load, a nonzero torque always enables the motor here.
			if(fMaxMotorTorque != 0.0f){
				p_def.enableMotor = true;
				p_def.motorSpeed = fMotorSpeed;
				p_def.maxMotorTorque = fMaxMotorTorque;
			}

			return pLevel.CreateJoint(p_def);
		}
	}
}
