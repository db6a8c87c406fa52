/*
 * Holds a die's kind, which stays Null until SetType, and turns it into a roll. Basic, Null and
 * any unlisted kind roll a fair 1–6, while each special kind maps Unity's max-exclusive
 * Random.Range onto its own faces.
 */
using UnityEngine;

public class MDice : MonoBehaviour
{

    /// <summary>
    /// Order matters: Basic is 0 and the twelve specials are 1–12, which MDiceProfle turns into a
    /// sprite index by subtracting one.
    /// </summary>
    public enum EDiceType
    {
        Basic,

        SpecialCrow,
        SpecialSwallow,

        SpecialMonkey,
        SpecialGorilla,

        SpecialFox,
        SpecialCat,

        SpecialEagle,
        SpecialPelican,

        SpecialWolf,
        SpecialDog,

        SpecialSnake,
        SpecialLizard,

        Null = 999
    }

    private EDiceType _type = EDiceType.Null;
    public EDiceType Type { get { return _type; } }

    public void SetType(EDiceType type)
    {
        _type = type;
    }

    // 주사위 값 반환
    public int Roll()
    {
        if (_type == EDiceType.SpecialCrow)
        {
            return 1;
        }
        else if (_type == EDiceType.SpecialMonkey)
        {
            // Range(1,4) gives 1–3, so this yields 1, 3 or 5.
            return Random.Range(1, 4) * 2 - 1;
        }
        else if (_type == EDiceType.SpecialFox)
        {
            int i = Random.Range(4, 7);
            i = i == 6 ? 1 : i;
            return i;
        }
        else if (_type == EDiceType.SpecialEagle)
        {
            // Starts at 1 or 6 evenly; a 1 becomes 2 two times in three, so 6 has odds 1/2, 2 has
            // 1/3 and 1 has 1/6.
            int u = Random.Range(0, 2) * 5 + 1;
            if (u == 1 && Random.Range(0, 3) != 0)
            {
                u = 2;
            }
            return u;
        }
        else if (_type == EDiceType.SpecialWolf)
        {
            int w = Random.Range(1, 7);
            // Faces 4–6 all become 5, so 5 comes up half the time.
            w = w >= 4 ? 5 : w;
            return w;
        }
        else if (_type == EDiceType.SpecialSnake)
        {
            int s = Random.Range(4, 7);
            s = s == 4 ? 1 : s;
            return s;
        }
        else if (_type == EDiceType.SpecialSwallow)
        {
            // Only a 2 out of 0–2 passes, so 6 has odds 1/3 and 3 has 2/3.
            if (Random.Range(0, 3) > 1)
            {
                return 6;
            }
            return 3;
        }
        else if (_type == EDiceType.SpecialGorilla)
        {
            int g = Random.Range(1, 4) * 2;
            return g;
        }
        else if (_type == EDiceType.SpecialCat)
        {
            // The range 2–7 is clamped to 3–6, so 3 and 6 each have odds 2/6 and 4 and 5 each 1/6.
            int c = Random.Range(1, 7) + 1;
            c = c <= 2 ? 3 : c;
            c = c >= 6 ? 6 : c;
            return c;
        }
        else if (_type == EDiceType.SpecialPelican)
        {
            if (Random.Range(2, 4) != 3)
            {
                return 2;
            }
            return 6;
        }
        else if (_type == EDiceType.SpecialDog)
        {
            int d = Random.Range(3, 6);
            return d;
        }
        else if (_type == EDiceType.SpecialLizard)
        {
            int l = Random.Range(1, 3) * 3;
            return l;
        }
        return Random.Range(1, 7);
    }
}
