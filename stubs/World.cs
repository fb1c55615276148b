// Stand-in for the game's world in the script host, a whole engine that is not rebuilt here: peds,
// vehicles and objects that keep what is set on them, with touching judged by distance, and every
// ped task written to standard output, a line each. The scene is set by the example and the tests.
using System;
using System.Collections.Generic;

namespace GTA
{
    public enum VehicleSeat { Driver }
    public enum Bone { LeftHand, RightHand }
    public enum Weapon { Unarmed, Melee_BaseballBat }
    public enum AnimationFlags { None, Unknown06 }
    public enum RelationshipGroup { Player }
    public enum Relationship { Hate }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public void Normalize()
        {
            float length = Length();
            if (length > 0f)
                this = this * (1f / length);
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3 operator *(Vector3 a, float scale)
        {
            return new Vector3(a.X * scale, a.Y * scale, a.Z * scale);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ", " + Z + ")";
        }
    }

    public class Model
    {
        public bool isBike;
    }

    public class AnimationSet
    {
        public readonly string Name;

        public AnimationSet(string name)
        {
            Name = name;
        }
    }

    public abstract class Entity
    {
        private static int lastId;
        private readonly int id = ++lastId;
        private bool exists = true;
        public Vector3 Velocity;
        protected Vector3 position;

        public virtual Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        public bool Exists()
        {
            return exists;
        }

        public void Delete()
        {
            exists = false;
        }

        public override string ToString()
        {
            return GetType().Name + "#" + id;
        }
    }

    public class Ped : Entity
    {
        public int Health = 200;
        public Vector3 Direction = new Vector3(0f, 1f, 0f);
        public Vehicle CurrentVehicle;
        public bool isIdle = true;
        public bool BlockGestures, BlockPermanentEvents, WillUseCarsInCombat;
        public readonly PedWeapons Weapons = new PedWeapons();
        public readonly PedAnimation Animation = new PedAnimation();
        public readonly PedTasks Task;
        public readonly GTA.Euphoria.PedEuphoria Euphoria;

        public Ped(Vector3 position)
        {
            this.position = position;
            Task = new PedTasks(this);
            Euphoria = new GTA.Euphoria.PedEuphoria(this);
            World.Peds.Add(this);
        }

        /// <summary>Host's side: seats the ped as the vehicle's driver.</summary>
        public void EnterAsDriver(Vehicle vehicle)
        {
            CurrentVehicle = vehicle;
            vehicle.Driver = this;
        }

        /// <summary>Host's side: the ped gets off its vehicle.</summary>
        public void LeaveVehicle()
        {
            CurrentVehicle.Driver = null;
            CurrentVehicle = null;
        }

        public bool isTouching(Object obj)
        {
            return World.InReach(this, obj);
        }

        public void ChangeRelationship(RelationshipGroup group, Relationship relationship)
        {
            Host.Log("task", this, "ChangeRelationship", group, relationship);
        }

        public void FleeByVehicle(Vehicle vehicle)
        {
            Host.Log("task", this, "FleeByVehicle", vehicle);
        }
    }

    public class PedWeapons
    {
        public readonly PedWeapon Current = new PedWeapon();
    }

    public class PedWeapon
    {
        public Weapon Type;
    }

    /// <summary>
    /// The ped's current animation; every animation lasts Length ms of game time.
    /// </summary>
    public class PedAnimation
    {
        /// <summary>
        /// Every animation here lasts the same 1000 ms of game time, whatever its set and name,
        /// unlike the game, where each animation has its own length.
        /// </summary>
        public const int Length = 1000;
        private string setName, name;
        private int startTime;

        internal void Play(AnimationSet set, string animation)
        {
            setName = set.Name;
            name = animation;
            startTime = Host.Time;
        }

        private bool isCurrent(AnimationSet set, string animation)
        {
            return set.Name == setName && animation == name;
        }

        public float GetCurrentAnimationTime(AnimationSet set, string animation)
        {
            return isCurrent(set, animation) ? (Host.Time - startTime) / (float)Length : 0f;
        }

        public bool isPlaying(AnimationSet set, string animation)
        {
            return isCurrent(set, animation) && Host.Time - startTime < Length;
        }
    }

    public class PedTasks
    {
        private readonly Ped ped;

        internal PedTasks(Ped ped)
        {
            this.ped = ped;
        }

        /// <summary>
        /// Tasks in this stub only write a line, and PlayAnimation also records the animation. The
        /// ped does not act on them as it does in the game, and speed and flags change nothing.
        /// </summary>
        public void PlayAnimation(AnimationSet set, string animation, float speed, AnimationFlags flags = AnimationFlags.None)
        {
            Host.Log("task", ped, "PlayAnimation", set.Name, animation, speed, flags);
            ped.Animation.Play(set, animation);
        }

        public void FightAgainst(Ped target)
        {
            Host.Log("task", ped, "FightAgainst", target);
        }

        public void HandsUp(int duration)
        {
            Host.Log("task", ped, "HandsUp", duration);
        }

        public void FleeFromChar(Ped target)
        {
            Host.Log("task", ped, "FleeFromChar", target);
        }
    }

    public class Vehicle : Entity
    {
        public readonly string Name;
        public readonly Model Model = new Model();
        public float EngineHealth = 1000f;
        internal Ped Driver;

        public Vehicle(string name, bool isBike, Vector3 position)
        {
            Name = name;
            Model.isBike = isBike;
            this.position = position;
            World.Vehicles.Add(this);
        }

        public Ped GetPedOnSeat(VehicleSeat seat)
        {
            return seat == VehicleSeat.Driver ? Driver : null;
        }
    }

    /// <summary>
    /// An object attached to a ped moves with it.
    /// </summary>
    public class Object : Entity
    {
        public bool Collision;
        private Ped attachedTo;
        private Vector3 offset;

        public override Vector3 Position
        {
            get { return attachedTo != null ? attachedTo.Position + offset : position; }
        }

        /// <summary>
        /// The bone and rotation are ignored in this stub, unlike the game, which fixes the object
        /// to that bone; here the offset is simply added to the ped's position.
        /// </summary>
        public void AttachToPed(Ped ped, Bone bone, Vector3 offset, Vector3 rotation)
        {
            attachedTo = ped;
            this.offset = offset;
        }
    }

    public static class World
    {
        /// <summary>How near, in metres, two entities count as touching.</summary>
        public const float Reach = 2f;
        internal static readonly List<Ped> Peds = new List<Ped>();
        internal static readonly List<Vehicle> Vehicles = new List<Vehicle>();

        internal static void Clear()
        {
            Peds.Clear();
            Vehicles.Clear();
        }

        /// <summary>
        /// Touching is judged here by the distance between positions alone, unlike the game, where
        /// it comes from the entities' collision.
        /// </summary>
        internal static bool InReach(Entity a, Entity b)
        {
            return (a.Position - b.Position).Length() <= Reach;
        }

        public static Ped[] GetAllPeds()
        {
            return Peds.ToArray();
        }

        public static Vehicle[] GetAllVehicles()
        {
            return Vehicles.ToArray();
        }

        /// <summary>
        /// The model name is ignored in this stub, so every created object is the same plain
        /// Object.
        /// </summary>
        public static Object CreateObject(string model, Vector3 position)
        {
            Object created = new Object();
            created.Position = position;
            return created;
        }
    }
}

namespace GTA.Euphoria
{
    public class PedEuphoria
    {
        public readonly BeingShotHelper BeingShot;

        internal PedEuphoria(Ped ped)
        {
            BeingShot = new BeingShotHelper(ped);
        }
    }

    public class BeingShotHelper
    {
        private readonly Ped ped;

        internal BeingShotHelper(Ped ped)
        {
            this.ped = ped;
        }

        public void Start(int duration)
        {
            Host.Log("task", ped, "Euphoria.BeingShot.Start", duration);
        }
    }
}
