using System;
using System.Collections;
using drarono.ecucomm;




namespace drarono.data.Calcroutines
{
	/*
	* This class takes as input rpm and vehicle speed (mph) and outputs an estimated
	* torque value in ft*lbs. This value is not guaranteed to be anywhere close to the
	* correct value. In addition, this value uses hard coded transmission information and
	* allows the user to specify measurements for their tires diameter along with 
	* their vehicle's weight and drivetrain loss.
	*
	* The information assumed in these calculations may be wrong. In addition drivetrain loss is a big
	* unknown in these calculations, and varies with the conditions of the car/engine.
	*
	* As a the least the output has the correct sign in most situations and should help detect
	* situations when the user has lost control of the car and is drifting off course.
	*/
	public class TorqueCalc : CalcRoutine
	{
		internal drarono.data.Calcroutines.RPMCalc revCalc;
		internal drarono.data.Calcroutines.VehicleSpeedCalc mphCalc;
		internal drarono.data.Calcroutines.RunningAverage runAvg;
		internal float minTorque;
		internal float maxTorque;
		internal float torque;
		
		/// <summary>
		/// These are starting values only. doPreloopReset overwrites mass, tyre size and loss from
		/// the user properties.
		/// </summary>
		internal float vehicleMassKg = 1550;
		/// <summary>
		/// After a reset this holds the tyre circumference in metres, not centimetres.
		/// </summary>
		internal float tireCircCM = 2;
		internal float drivetrainLoss = .2f;
		internal float airDensity = 1.240f;
		internal float finalDrive = 4.929f;
		internal float rollingResistance = 0.015f;
		internal float frontalArea = 1.48f;
		internal float dragCoefficient = 0.29f;
		internal float gravity = 9.81f;

		//a = (v1 - v0)/(t1 - t0)
		//F = ma = kgm/s^2

		internal float prevTime = 0;
		internal float prevVelocity = 0;
		internal float prevTorque = 0;
		
		//This tries to mimic a low pass filter, but isn't exactly the same thing
		//and has yet to have been tested in a useful way.
		internal float decay = 5f / 6;
		
		internal float firstRatio = 3.083f;
		internal float secondRatio = 1.684f;
		internal float thirdRatio = 1.115f;
		internal float fourthRatio = 0.833f;
		internal float fifthRatio = 0.666f;
		
		//Cut off values for different gears, as ratio of rpm to mph
		internal float firstMphCutoff = 170f;
		internal float thirdMphCutoff = 90f;
		internal float fourthMphCutoff = 65f;
		internal float fifthMphCutoff = 51f;
        #region
		public TorqueCalc()
		{
			InitBlock();
		}
		private void  InitBlock()
		{
			revCalc = new RPMCalc();
			mphCalc = new VehicleSpeedCalc();
			runAvg = new RunningAverage(6);
		}

        #endregion

		/// <summary>
		/// The property keys shown here must match the keys read in doPreloopReset, or edits will
		/// have no effect.
		/// </summary>
		public override System.Collections.ArrayList getPropertyEditPanels()
		{
			System.Collections.ArrayList tirePropertyDescs = new System.Collections.ArrayList();
			System.Collections.ArrayList flatPropertyDescs = new System.Collections.ArrayList();
			
			tirePropertyDescs.Add(TireWidthDesc);
			tirePropertyDescs.Add(TireAspectDesc);
			tirePropertyDescs.Add(RimDiamDesc);
			
			flatPropertyDescs.Add(new SimplePropertyEditPanel(tirePropertyDescs));
			
			System.Collections.ArrayList miscPropertyDescs = new System.Collections.ArrayList();
			miscPropertyDescs.Add(MassDesc);
			miscPropertyDescs.Add(LossDesc);
			
			flatPropertyDescs.Add(new SimplePropertyEditPanel(miscPropertyDescs));
			
			System.Collections.ArrayList torquePropertyDescs = new System.Collections.ArrayList();
			torquePropertyDescs.Add(MinDesc);
			torquePropertyDescs.Add(MaxDesc);
			
			flatPropertyDescs.Add(new SimplePropertyEditPanel(torquePropertyDescs));

			return flatPropertyDescs;
		}
		
		
		public static PropertyDesc TireWidthDesc
		{
			get
			{
				IntPropertyDesc temp_IntPropertyDesc0;
				temp_IntPropertyDesc0 = new IntPropertyDesc("Tire width", "Tire.width.mm");
				temp_IntPropertyDesc0.DefaultValue = 205;
				temp_IntPropertyDesc0.MaxLength = 4;
				temp_IntPropertyDesc0.MaxValue = 345;
				temp_IntPropertyDesc0.MinValue = 195;
				temp_IntPropertyDesc0.Units = "mm";
				return temp_IntPropertyDesc0;
			}
			
		}
		public static PropertyDesc TireAspectDesc
		{
			get
			{
				IntPropertyDesc temp_IntPropertyDesc;
				temp_IntPropertyDesc = new IntPropertyDesc("Tire aspect ratio", "Tire.aspect");
				temp_IntPropertyDesc.DefaultValue = 55;
				temp_IntPropertyDesc.MaxLength = 2;
				temp_IntPropertyDesc.MaxValue = 75;
				temp_IntPropertyDesc.MinValue = 15;
				return temp_IntPropertyDesc;
			}
		}
		public static PropertyDesc RimDiamDesc
		{
			get
			{
				IntPropertyDesc temp_IntPropertyDesc2;
				temp_IntPropertyDesc2 = new IntPropertyDesc("Rim diameter", "Rim.diameter.inches");
				temp_IntPropertyDesc2.DefaultValue = 16;
				temp_IntPropertyDesc2.MaxLength = 2;
				temp_IntPropertyDesc2.MaxValue = 20;
				temp_IntPropertyDesc2.MinValue = 14;
				temp_IntPropertyDesc2.Units = "in";
				return temp_IntPropertyDesc2;
			}
		}
		public static PropertyDesc MassDesc
		{
			get
			{
				IntPropertyDesc temp_IntPropertyDesc3;
				temp_IntPropertyDesc3 = new IntPropertyDesc("Vehicle mass", "Vehicle.mass.pounds");
				temp_IntPropertyDesc3.DefaultValue = 3200;
				temp_IntPropertyDesc3.MaxLength = 4;
				temp_IntPropertyDesc3.MaxValue = 6000;
				temp_IntPropertyDesc3.MinValue = 500;
				temp_IntPropertyDesc3.Units = "lbs";
				return temp_IntPropertyDesc3;
			}
		}
		public static PropertyDesc LossDesc
		{
			get
			{
				FloatPropertyDesc temp_FloatPropertyDesc;
				temp_FloatPropertyDesc = new FloatPropertyDesc("Drivetrain loss", "Drivetrain.loss");
				temp_FloatPropertyDesc.DefaultValue = 0.15f;
				temp_FloatPropertyDesc.MaxLength = 4;
				temp_FloatPropertyDesc.MaxValue = 1f;
				temp_FloatPropertyDesc.MinValue = 0.0f;
				return temp_FloatPropertyDesc;
			}
		}
		public static PropertyDesc MinDesc
		{
			get
			{
				IntPropertyDesc temp_IntPropertyDesc5;
				temp_IntPropertyDesc5 = new IntPropertyDesc("Min torque", "Torque.min");
				temp_IntPropertyDesc5.DefaultValue = - 500;
				temp_IntPropertyDesc5.MaxLength = 4;
				temp_IntPropertyDesc5.MaxValue = 1000;
				temp_IntPropertyDesc5.MinValue = - 500;
				return temp_IntPropertyDesc5;
			}
		}
		public static PropertyDesc MaxDesc
		{
			get
			{
				IntPropertyDesc temp_IntPropertyDesc4;
				temp_IntPropertyDesc4 = new IntPropertyDesc("Max torque", "Torque.max");
				temp_IntPropertyDesc4.DefaultValue = 1000;
				temp_IntPropertyDesc4.MaxLength = 4;
				temp_IntPropertyDesc4.MaxValue = 1000;
				temp_IntPropertyDesc4.MinValue = - 500;
				return temp_IntPropertyDesc4;
			}
		}

        #region
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			revCalc.setInfo(toc, desc);
			mphCalc.setInfo(toc, desc);
		}
		
		protected override void  doPreloopReset()
		{
			// Clearing the previous time, velocity and torque means the first sample measures
			// acceleration from rest, with dt equal to its own timestamp.
			revCalc.reset();
			mphCalc.reset();
			runAvg.reset();
			prevTime = 0;
			prevVelocity = 0;
			prevTorque = 0;
			
			minTorque = CalcProps.getIntProperty("Torque.min", - 500);
			maxTorque = CalcProps.getIntProperty("Torque.max", 1000);
			// Builds the circumference from tyre size. 205/55 R16 gives 2 * 11.275 + 40.64 = 63.19
			// cm diameter, and times pi over 100 gives 1.985 m.
			tireCircCM = CalcProps.getIntProperty("Tire.width.mm", 205) / 10f;
			tireCircCM = (tireCircCM * CalcProps.getIntProperty("Tire.aspect", 55)) / 100f;
			tireCircCM *= 2;
			tireCircCM += (CalcProps.getIntProperty("Rim.diameter.inches", 16) * 2.54f);
			tireCircCM = (tireCircCM * 3.14159f) / 100f; //convert to meters
			// Pounds to kilograms: 3200 lbs gives 1451.5 kg.
			vehicleMassKg = CalcProps.getIntProperty("Vehicle.mass.pounds", 3200) / 2.20462f;
			drivetrainLoss = CalcProps.getFloatProperty("Drivetrain.loss", 0.15f);
			
			bool develop = true;
			
			// develop is always true here, so the gear ratios and cutoffs return to these values
			// on every reset.
			if (develop)
			{
				firstRatio = 3.083f;
				secondRatio = 1.684f;
				thirdRatio = 1.115f;
				fourthRatio = 0.833f;
				fifthRatio = 0.666f;
				finalDrive = 4.929f;
				firstMphCutoff = 170f;
				thirdMphCutoff = 90f;
				fourthMphCutoff = 65f;
				fifthMphCutoff = 51f;
			}
		}
		
		//Returns torque in ft/lbs. Adds along input safety checks
		private float calculateTorque(float mph, float rpm, float curTime)
		{
			float gearSoFar = secondRatio;
			
			// The gear is guessed from rpm per mph: above 170 is first, below 51 fifth, below 65
			// fourth, below 90 third, otherwise second. 3000 rpm at 40 mph gives 75, third gear.
			// At 0 mph with nonzero rpm the ratio is infinite, so first gear is chosen. With both
			// zero the NaN fails every test, so second gear is chosen.
			if (rpm / mph > firstMphCutoff)
			{
				gearSoFar = firstRatio;
			}
			else if (rpm / mph < fifthMphCutoff)
			{
				gearSoFar = fifthRatio;
			}
			else if (rpm / mph < fourthMphCutoff)
			{
				gearSoFar = fourthRatio;
			}
			else if (rpm / mph < thirdMphCutoff)
			{
				gearSoFar = thirdRatio;
			}


			// Third gear gives 4.929 * 1.115 = 5.496 overall.
			float gearRatio = finalDrive * gearSoFar;
			
			//In meters per second
			float curVelocity = (rpm * tireCircCM) / gearRatio / 60;
			
			// 3000 rpm on a 1.985 m tyre at 5.496 gives 3000 * 1.985 / 5.496 / 60 = 18.06 m/s.
			float dt = curTime - prevTime;
			// Repeated timestamps would otherwise divide by zero, so such samples are treated as
			// 0.1 s apart.
			if (dt == 0)
				dt = .1f;
			//prevent divide by zero later
			//m/s * 1/dt = acceleration
			float accel = (curVelocity - prevVelocity) / dt; //meters per second per second
			float drag = .5f * dragCoefficient * frontalArea * curVelocity * curVelocity * airDensity;
			//9.81 * .015 * vehicleMassKg
			float rollResist = gravity * rollingResistance * vehicleMassKg;
			
			//kg*m/s per second per second
			float forceOnBody = vehicleMassKg * accel + drag + rollResist;
			
			// Force times tyre radius (circumference / 6.28) gives wheel torque. 0.73756 converts
			// N·m to ft·lb, dividing by the gear ratio moves it to the engine, and the loss factor
			// scales it up.
			torque = ((1 + drivetrainLoss) * (0.73756f * forceOnBody * tireCircCM / 6.28f) / gearRatio);
			
			// Clamping before smoothing stops one wild sample from dragging the following outputs
			// far out of range.
			if (torque < minTorque)
				torque = minTorque;
			if (torque > maxTorque)
				torque = maxTorque;
			
			// Each step keeps 5/6 of the previous torque. A jump from 0 to 600 first shows 100,
			// before the 6-sample running average smooths it again.
			torque = (decay * prevTorque) + ((1 - decay) * torque); 

			// These must update only after the torque is computed, because they are the previous
			// values for the next call.
			prevTorque = torque;
			prevVelocity = curVelocity;
			prevTime = curTime;

			return runAvg.next(torque);
		}
		

		public override float next(float[] vals)
		{
			float mph = mphCalc.nextMiles(vals);
			float rpm = revCalc.next(vals);
			// Slot 0 carries the sample time. Dividing by 1000000 converts it to seconds, which
			// feeds dt.
			float curTime = vals[0] / 1000000;
			
			return calculateTorque(mph, rpm, curTime);
		}
		
		
		public override float nextLookAhead(int index)
		{
			float mph, rpm, curTime;
			
			// Reads 6 samples ahead, the same as the running average window, and holds at the last
			// sample near the end.
			if (index + 6 >= allVals.Length)
			{
				mph = mphCalc.nextMiles(allVals[allVals.Length - 1]);
				rpm = revCalc.next(allVals[allVals.Length - 1]);
				curTime = allVals[allVals.Length - 1][0] / 1000000;
			}
			else
			{
				mph = mphCalc.nextMiles(allVals[index + 6]);
				rpm = revCalc.next(allVals[index + 6]);
				curTime = allVals[index + 6][0] / 1000000;
			}

			return calculateTorque(mph, rpm, curTime);
		}
		
		
		public override System.String[] getReqLocs(int ecuid)
		{
			return RPMCalc.reqLocs;
		}

        #endregion
		
		public override bool hasPropertyEditPanels()
		{
			return true;
		}
	}
}
