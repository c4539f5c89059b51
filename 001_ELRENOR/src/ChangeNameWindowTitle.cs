/*
 * Finds a top-level Windows window by its exact title through user32, then sets that window's
 * title to the old title with a fixed suffix appended.
 */
using System;
using System.Runtime.InteropServices;

public static class ChangeNameWindowTitle
{
    [DllImport("user32.dll")]
    static extern IntPtr FindWindow(string windowClass, string windowName);

    [DllImport("user32.dll")]
    static extern bool SetWindowText(IntPtr hWnd, string text);


    public static void ChangeName(string oldTitle, string newTitle)
    {
        IntPtr window = FindWindow(null, oldTitle);
        string n = oldTitle + " Collector's Edition";
        SetWindowText(window, n);
    }
}
