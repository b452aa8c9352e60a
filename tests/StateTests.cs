/*
 * Checks that SetState on a vehicle state copies the simulated pose, velocity, size, speed,
 * control inputs and single counts from another state, while the receiver's control, reverse,
 * turn-channel and jaywalking flags stay false, its weight stays zero and its name is kept; a
 * pedestrian state is checked for height, animation, ladder and position.
 */
using DALLERO.Traffic.AI;
using UnityEngine;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// An agent copies the simulator's result into its own state.
    /// </summary>
    public class StateTests
    {
        [Fact]
        public void StateCopiesCarryTheResultButNotTheAgentsOwnFlags()
        {
            // Every field gets a non-default value, so any field SetState copies shows up as a
            // change on the receiving state.
            VehicleState result = new VehicleState();
            result.isControl = true;
            result.name = "simulated";
            result.position = new Vector3(1, 2, 3);
            result.forward = Vector3.right;
            result.right = -Vector3.forward;
            result.velocity = new Vector3(4, 0, 0);
            result.width = 2;
            result.length = 4;
            result.speed = 30;
            result.accel = 0.5f;
            result.brake = 0.25f;
            result.handbrake = 1;
            result.steer = -0.75f;
            result.leftSingle = 4;
            result.rightSingle = 3;
            result.doubleSingle = 2;
            result.isReverse = true;
            result.isTurnChannel = true;
            result.isJayWalking = true;
            result.weight = 1200;
            // Only the name is set here, so the last check can tell whether SetState overwrites it
            // with the source's name.
            VehicleState own = new VehicleState();
            own.name = "car";
            own.SetState(result);
            Assert.Equal(new Vector3(1, 2, 3), own.position);
            Assert.Equal(Vector3.right, own.forward);
            Assert.Equal(-Vector3.forward, own.right);
            Assert.Equal(new Vector3(4, 0, 0), own.velocity);
            Assert.Equal(new float[] { 2, 4, 30, 0.5f, 0.25f, 1, -0.75f, 4, 3, 2 }, new float[] { own.width, own.length, own.speed, own.accel, own.brake, own.handbrake, own.steer, own.leftSingle, own.rightSingle, own.doubleSingle });
            // All four flags are true on the source, so this fails if SetState copies any of them.
            Assert.False(own.isControl || own.isReverse || own.isTurnChannel || own.isJayWalking);
            Assert.Equal(0f, own.weight);
            Assert.Equal("car", own.name);

            // Same check for pedestrians, covering only the four fields set here.
            PedeState pede = new PedeState();
            pede.height = 1.8f;
            pede.ani = PedeState.PedeAnimation.Walk;
            pede.ladder = PedeState.Ladder.DownLadder;
            pede.position = new Vector3(5, 0, 5);
            PedeState walker = new PedeState();
            walker.SetState(pede);
            Assert.Equal(1.8f, walker.height);
            Assert.Equal(PedeState.PedeAnimation.Walk, walker.ani);
            Assert.Equal(PedeState.Ladder.DownLadder, walker.ladder);
            Assert.Equal(new Vector3(5, 0, 5), walker.position);
        }
    }
}
