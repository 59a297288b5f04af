/*
 * Lists kinds of parameter value, each with an explicit integer from 0 to 16 and no gaps. Each
 * kind also has a Description attribute holding its display label, which is mostly a physical unit
 * with its symbol. Text is zero, so a default ParamType value is Text.
 */
using System.ComponentModel;

namespace CMPTEditor.Source_Code.Entities
{
    public enum ParamType
    {
        [DescriptionAttribute("Text")]
        Text=0, //default
        [DescriptionAttribute("Volt(V)")]
        Voltage=1, //Volts
        [DescriptionAttribute("Ampere(A)")]
        Current=2, //Amperes
        /// <summary>
        /// Unlike the other unit labels, Ohm has no bracketed symbol.
        /// </summary>
        [DescriptionAttribute("Ohm")]
        Resistance=3, //Ohms
        [DescriptionAttribute("Farad(F)")]
        Capacitance = 4, //Farads
        [DescriptionAttribute("Henry(H)")]
        Inductance = 5, //Henries
        [DescriptionAttribute("Watts(W)")]
        Power = 6, //Watts
        [DescriptionAttribute("Hertz(Hz)")]
        Frequency = 7, //Hertz
        [DescriptionAttribute("Celsius(C)")]
        Temperature = 8, //Celsius
        [DescriptionAttribute("Decibel(dB)")]
        Decibels = 9, //Decibels
        /// <summary>
        /// Percent has a symbol but is not a physical unit.
        /// </summary>
        [DescriptionAttribute("Percent(%)")]
        Percent = 10, //Percent
        [DescriptionAttribute("Metre(m)")]
        Length = 11, //Metres
        [DescriptionAttribute("Gram(g)")]
        Mass = 12, //Grams 
        [DescriptionAttribute("Second(s)")]
        Time = 13, //Seconds
        /// <summary>
        /// SCHLIB, PCBLIB and ComponentType are not units, and their labels repeat their names.
        /// </summary>
        [DescriptionAttribute("SCHLIB")]
        SCHLIB = 14, //SCHLIB
        [DescriptionAttribute("PCBLIB")]
        PCBLIB = 15, //PCBLIB
        [DescriptionAttribute("ComponentType")]
        ComponentType = 16,
    }
}
