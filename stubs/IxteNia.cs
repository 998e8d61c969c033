// Stand-in for the IxteNia library (IxteNia): the DBManager component with its static Score, and DBVar.
using UnityEngine;

namespace IxteNia
{
    public enum DBVar { Score }

    public class DBManager : MonoBehaviour
    {
        public static int Score;
    }
}
