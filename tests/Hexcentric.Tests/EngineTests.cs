/*
 * Unit checks of engine parts that are built on their own, with no game folder: key mapping and
 * queueing, a rotate modifier, particle systems that share data, an empty mesh manager and a time
 * wait.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Hexcentric;
using Microsoft.DirectX;
using Xunit;

namespace Hexcentric.Tests
{
	public class EngineTests
	{
		[Fact]
		public void InputObjectMapsBoundKeysAndHandsOutOneKeyPerCallOldestFirst()
		{
			CInputObject clInput = new CInputObject();
			clInput.AddKeysInputTypes(new ArrayList { Keys.Up, Keys.Left, Keys.Space },
				new ArrayList { (int)CInputObject.EInputButtons.b0, (int)CInputObject.EInputButtons.b3, (int)CInputObject.EInputButtons.b6 });
			// Dropped, because input is not accepted until GSAcceptInput is set.
			clInput.AddInput(Keys.Up);
			Assert.False(clInput.InputStored());

			clInput.GSAcceptInput = true;
			clInput.AddInput(Keys.Left);
			// Keys.A is unbound, so after the two bound keys are read nothing is left stored.
			clInput.AddInput(Keys.A);
			clInput.AddInput(Keys.Space);

			Assert.Equal((int)EInputTypes.MOVE_HEX_LEFT, clInput.GetCurrInputAssocVal());
			Assert.Equal((int)EInputTypes.SET_HEX_PIECE, clInput.GetCurrInputAssocVal());
			Assert.False(clInput.InputStored());

			// Once b6 is bound to Enter, Enter is expected to yield SET_HEX_PIECE.
			clInput.SetKeyForAssoc((int)CInputObject.EInputButtons.b6, Keys.Enter);
			clInput.AddInput(Keys.Space);
			clInput.AddInput(Keys.Enter);
			Assert.Equal((int)EInputTypes.SET_HEX_PIECE, clInput.GetCurrInputAssocVal());

			// With GSAcceptAllInput set, an unbound key is kept and read back as its raw key code.
			clInput.GSAcceptAllInput = true;
			clInput.AddInput(Keys.A);
			Assert.Equal((int)Keys.A, clInput.GetCurrInput());
		}

		[Fact]
		public void RotateModifierTurnsFromItsStartToItsEnd()
		{
			CTransform clTransform = new CTransform();
			CTransformMod clRotate = new CTransformMod();
			clRotate.SetType(ETransformModType.Rotate);
			// Rotation.Y runs from 1 to 2 over 1.0: after 0.5 it is 1.5, and after the full 1.0 it
			// is 2.0 and Finished holds.
			clRotate.Set(new Vector3(0, 1, 0), new Vector3(0, 2, 0), 1.0f);

			clRotate.Update(clTransform, 0.5f);
			Assert.Equal(1.5f, clTransform.Rotation.Y, 3);
			clRotate.Update(clTransform, 0.5f);
			Assert.Equal(2.0f, clTransform.Rotation.Y, 3);
			Assert.True(clRotate.Finished());
		}

		[Fact]
		public void ParticleSystemSpawnsAfterAnotherIsDisposed()
		{
			CExplosionParticleData clData = new CExplosionParticleData();
			clData.m_iNumP = 2;
			CFlameParticles clFirst = new CFlameParticles(clData);
			CFlameParticles clSecond = new CFlameParticles(clData);
			// The test passes if the second system can Start and Update without throwing after the
			// first, which shares clData, has been disposed.
			clFirst.Dispose();
			clSecond.Start();
			clSecond.Update(0.1f);
		}

		[Fact]
		public void MeshManagerWithNoMeshFindsNone()
		{
			CMeshManager clMeshM = new CMeshManager();
			SMeshID stID;
			Assert.False(clMeshM.GetMeshID("Hex.x", out stID));
			clMeshM.Dispose();
		}

		[Fact]
		public void TimeWaitFinishesWhenItsTimeHasPassed()
		{
			CTimeWait clWait = new CTimeWait();
			clWait.GSTimeWait = 2.0f;
			clWait.Update(1.5f);
			Assert.False(clWait.Finished());
			// 1.5 of a 2.0 wait gives 0.75. The next 1.0 brings the total to 2.5, past the wait.
			Assert.Equal(0.75f, clWait.PercentPassed(), 3);
			clWait.Update(1.0f);
			Assert.True(clWait.Finished());
			clWait.Restart();
			Assert.False(clWait.Finished());
		}
	}
}
