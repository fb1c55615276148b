// Stand-in for the script host's native calls, part of a whole engine that is not rebuilt here:
// every call is written to standard output, a line each. START_PTFX_ON_OBJ gives a new effect id
// and IS_VEHICLE_TOUCHING_OBJECT goes by distance; any other call gives the default value.
namespace GTA.Native
{
    public static class Function
    {
        private static int lastEffectId;

        public static void Call(string name, params object[] arguments)
        {
            Host.Log("native " + name, arguments);
        }

        public static T Call<T>(string name, params object[] arguments)
        {
            Call(name, arguments);
            object result = default(T);
            if (name == "START_PTFX_ON_OBJ")
                result = ++lastEffectId;
            else if (name == "IS_VEHICLE_TOUCHING_OBJECT")
                result = World.InReach((Entity)arguments[0], (Entity)arguments[1]);
            return (T)result;
        }
    }
}
