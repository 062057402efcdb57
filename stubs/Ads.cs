// Stand-ins for the ad SDKs: nend's icon ad (NendAdIcon) and Aid's dialog. They show no ad; they print what was asked.
using System;

public class NendAdIcon
{
	public static NendAdIcon Instance = new NendAdIcon();
	public void Show() { Console.WriteLine("ad: NendAdIcon.Show"); }
	public void Hide() { Console.WriteLine("ad: NendAdIcon.Hide"); }
}

public static class Aid
{
	public static void showDialog() { Console.WriteLine("ad: Aid.showDialog"); }
}
