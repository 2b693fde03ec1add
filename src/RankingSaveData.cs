/*
 * Serializable ranking stored as two parallel comma-joined strings, one of points and one of
 * combos, which are paired by position when read back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RankingSaveData
{
    public string Points;
    public string Combos;
    public RankingSaveData()
    {
        Points = "";
        Combos = "";
    }

    public List<(int,int)> GetSaveData()
    {
        List<int> list = new List<int>();

        List<(int, int)> retList = new List<(int, int)>();

        if (Points != null && Points != "")
        {
            var splited = Points.Split(',');
            var splitedCombo = Combos.Split(',');
            foreach (string str in splited)
            {
                list.Add(int.Parse(str));
            }
            // Pairs the two strings index by index, so Combos needs at least as many entries as
            // Points. "90,70" with "4,2" yields [(90,4),(70,2)], and empty Points gives an empty
            // list.
            for (int ite = 0; ite < splited.Length; ite++)
            {
                retList.Add((int.Parse(splited[ite]), int.Parse(splitedCombo[ite])));
            }
        }

        return retList;
    }
}
