/*
 * Drives a remotely controlled vehicle from input commands passed in through HandleApplyInput.
 * Each fixed step drains boost, then applies one queued command and steps physics. When the queue
 * is empty, the last command is repeated with jump cleared.
 */
using System.Collections.Generic;
using ELNONEX;
using ELNONEX.Networking.Messages;
using UnityEngine;

namespace ELNONEX
{
	public class VehicleCtrlPuppet : VehicleCtrl
	{
		private InputCommand.Data? m_lastInputData;
		/// <summary>
		/// One command is applied per fixed step, so a burst of arrivals is spread over later
		/// steps.
		/// </summary>
		private Queue<InputCommand.Data> m_appliedInputs = new Queue<InputCommand.Data>();

		public VehicleCtrlPuppet(VehicleSimulationData targetVehicle) :
			base(targetVehicle)
		{
		}

		protected override void InitEventListener()
		{
			base.InitEventListener();
		}

		public override void OnFixedUpdate()
		{
			base.OnFixedUpdate();
			
			UpdateBoostValue();
			
			ProcessAppliedInputs();
		}

		private void UpdateBoostValue()
		{
			if (m_vehicleData == null)
			{
				return;
			}

			if (m_vehicleData.vehicleParams.isBoost)
			{
				float boostComsumePercent = 100 / (m_vehicleData.GetBoostTotalTime() / Time.fixedDeltaTime);
				float boostValue = BoostValue;
				boostValue -= boostComsumePercent;
				boostValue = Mathf.Clamp(boostValue, 0f, 100f);
				SetBoostValue(boostValue);
			}

			// Stops boosting in the controller's own parameters once the value is empty.
			if (BoostValue <= 0)
			{
				m_vehicleParams.isBoost = false;
			}
		}

		private void ProcessAppliedInputs()
		{
			if (m_appliedInputs.Count > 0)
			{
				InputCommand.Data inputData = m_appliedInputs.Dequeue();
				if (m_vehicleData != null)
				{
					m_lastInputData = inputData;
					m_vehicleData.vehicleParams = inputData.input;
					m_vehicleData.UpdatePhysics();
				}
			}
			else if (m_lastInputData != null)
			{
				// Value returns a copy of the struct, so the cleared jump is written back. Without
				// this, a single jump would replay every idle step.
				var lastInputData = m_lastInputData.Value;
				if (lastInputData.input.isJump)
				{
					lastInputData.input.isJump = false;
					m_lastInputData = lastInputData;
				}

				m_vehicleData.vehicleParams = m_lastInputData.Value.input;
				m_vehicleData.UpdatePhysics();
			}
		}

		public override void HandleApplyInput(InputCommand.Data inputData)
		{
			m_appliedInputs.Enqueue(inputData);
		}
	}
}
