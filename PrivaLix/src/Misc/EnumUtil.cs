using System;

namespace PrivaLix.Misc
{
    public class EnumUtil
    {
        /// <summary>
        /// Returns values of the Enum specified.
        /// </summary>
        /// <param name="enumType"></param>
        /// <returns></returns>
        public static System.Enum[] GetValues(System.Type enumType)
        {
            // Only types that derive directly from System.Enum are accepted.
            if (enumType.BaseType == typeof(System.Enum))
            {
                // for all fields in the enum type, convert to enum and put in the array
                System.Reflection.FieldInfo[] fieldNames = enumType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                System.Enum[] enumValues = new System.Enum[fieldNames.Length];
                for (int i = 0; i < enumValues.Length; ++i)
                    enumValues[i] = (System.Enum)fieldNames[i].GetValue(null);

                return enumValues;
            }

            // Non-enum types throw instead of returning an empty array.
            throw new System.Exception("Given type is not an Enum type");
        }
    }
}
