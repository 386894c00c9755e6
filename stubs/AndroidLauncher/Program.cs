// Stand-in for the Android home screen: starts the head's MainLauncher activity, then keeps the app up until standard input closes.
using System;
using System.Reflection;
using Android.App;

class Program
{
    static void Main()
    {
        HomeScreen.Launch(Assembly.Load("POSFORMSDroid"));
        Console.In.ReadToEnd();
    }
}
