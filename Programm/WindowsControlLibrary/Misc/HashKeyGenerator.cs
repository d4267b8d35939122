/*
 * A composite key that holds two objects, so a pair can act as a single key in a dictionary or
 * set. Equals compares the objects position by position, and GetHashCode combines their hashes.
 */
using System;

namespace WindowsControlLibrary.Misc;

public sealed class HashKeyGenerator
{
    private object[] objects;

    public HashKeyGenerator(object Obj1, object Obj2)
    {
        objects = new[] { Obj1, Obj2 };
    }

    public override bool Equals(object Obj)
    {
        var g = Obj as HashKeyGenerator;

        if (g == null)
            return false;

        for (int i = 0; i < g.objects.Length; i++)
        {
            if (!objects[i].Equals(g.objects[i]))
                return false;
        }

        return true;
    }

    // Der Hashwert ist die XOR-Verknüpfung der Hashwerte aller Objekte.
    public override int GetHashCode()
    {
        int hash = 0;

        foreach (var g in objects)
        {
            // XOR ignores order, so (a, b) and (b, a) get the same hash even though Equals tells
            // them apart.
            hash = hash ^ g.GetHashCode();
        }

        return hash;
    }
}
