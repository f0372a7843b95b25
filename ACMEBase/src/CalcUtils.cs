/*
 * Converts between gain counts and decibels on two scales. The logarithmic one puts 0 dB at 4096
 * and clamps at -60 dB; the linear one puts 0 dB at 2000, uses 10 counts per dB and clamps at -65
 * dB.
 */
using System;


namespace ACME.Base {
    public class CalcUtils {
        /// <summary>
        /// 将增益值(0-4096)转为dB(-60到0)，范围外则转为范围内
        /// </summary>
        /// <param name="Gain"></param>
        public static double Gain1000ToDB(uint Gain) {
            if (Gain > 4096) {
                Gain = 4096;
            }
            // 2048 gives 20·log10(0.5) ≈ -6.0 dB. A gain of 0 gives log of zero, negative
            // infinity, which the check below turns into -60.
            var db = Math.Round(Math.Log10(Gain / 4096f) * 20.0f, 1);
            if (db < -60) {
                db = -60;
            }
            return db;
        }
        /// <summary>
        /// dB(-60到0)转为增益值(0-4096)，范围外则转为范围内
        /// </summary>
        /// <param name="db"></param>
        public static uint DBToGain1000(double db) {
            if (db < -60) {
                db = -60;
            } else if (db > 0) {
                db = 0;
            }
            var g = (uint)Math.Round(4096 * Math.Pow(10.0, (float)db / 20f));
            // -60 dB gives round(4.096) = 4, which is forced to 0, so the bottom of the scale maps
            // to a gain of zero.
            if (g <= 4) {
                g = 0;
            }
            return g;
        }

        public static double GainToDB(uint Gain) {
            // The unsigned subtraction wraps and the int cast restores the sign, so 1500 gives
            // -500 / 10 = -50.0.
            var db = Math.Round(((int)(Gain - 2000) / 10f), 1);
            if (db < -65) {
                db = -65;
            }
            return db;
        }

        public static uint DBToGain(double db) {
            if (db < -65) {
                db = -65;
            } else if (db > 0) {
                db = 0;
            }
            // -65 dB gives 1350 and 0 dB gives 2000, the inverse of GainToDB.
            return (uint)Math.Round(db * 10 + 2000);
        }
    }
}
