using System.Collections.Generic;
using UnityEngine;

public class NewRandom
{
    Dictionary<int, List<int>> bags = new Dictionary<int, List<int>>();
    Dictionary<int, int> last = new Dictionary<int, int>();

    public NewRandom() { }

    public int NextUnique(int n)
    {
        return Next(n, new List<int>());
    }

    public List<int> NextUniques(int n, int k)
    {
        List<int> values = new List<int>();
        while (values.Count < k && values.Count < n)
            values.Add(Next(n, values));
        return values;
    }

    int Next(int n, List<int> exclude)
    {
        if (!bags.ContainsKey(n))
            bags[n] = new List<int>();
        List<int> bag = bags[n];
        int i = bag.FindIndex(v => !exclude.Contains(v));
        if (i < 0)
        {
            Refill(n, bag);
            i = bag.FindIndex(v => !exclude.Contains(v));
        }
        int value = bag[i];
        bag.RemoveAt(i);
        last[n] = value;
        return value;
    }

    void Refill(int n, List<int> bag)
    {
        int start = bag.Count;
        for (int i = 0; i < n; i++)
            bag.Add(i);
        for (int i = bag.Count - 1; i > start; i--)
        {
            int j = Random.Range(start, i + 1);
            int t = bag[i];
            bag[i] = bag[j];
            bag[j] = t;
        }
        // the new round does not start with the value just given
        if (n > 1 && last.ContainsKey(n) && bag[start] == last[n])
        {
            bag[start] = bag[bag.Count - 1];
            bag[bag.Count - 1] = last[n];
        }
    }
}
