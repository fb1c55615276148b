/*
 * Thin static wrappers that pass an audio event name to the game's native PLAY_AUDIO_EVENT calls,
 * either globally or placed on a ped, vehicle or object. SwingBat uses the object and vehicle
 * forms for its bat sounds.
 */
using System;
using GTA;
using GTA.Native;

namespace TalviDex
{
    static class SoundEvents
    {
        public static void PlayAudioEvent(string audioName)
        {
            Function.Call("PLAY_AUDIO_EVENT", audioName);
        }
        public static void PlayAudioEventFromPed(string audioName, Ped ped)
        {
            Function.Call("PLAY_AUDIO_EVENT_FROM_PED", audioName, ped);
        }
        public static void PlayAudioEventFromVehicle(string audioName, Vehicle veh)
        {
            Function.Call("PLAY_AUDIO_EVENT_FROM_VEHICLE", audioName, veh);
        }
        public static void PlayAudioEventFromObject(string audioName, GTA.Object obj)
        {
            Function.Call("PLAY_AUDIO_EVENT_FROM_OBJECT", audioName, obj);
        }
    }
}
