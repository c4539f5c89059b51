using System;
using UnityEngine;

namespace ELRENOR
{
    /// <summary>
    /// A value for one material property, named as in the shader. Timeline mixers blend several of
    /// them by weight and write the result to a material or a property block.
    /// </summary>
    [Serializable]
    public class MaterialParameter
    {
        public enum EPameterType
        {
            Float,
            Color
        }

        public string name;
        public EPameterType parameterType;
        public float floatValue;
        public Color colorValue;

        public MaterialParameter()
        {
        }

        /// <summary>
        /// The same property as parameter, with the value material holds now.
        /// </summary>
        public MaterialParameter(MaterialParameter parameter, Material material)
        {
            name = parameter.name;
            parameterType = parameter.parameterType;
            if (!material || !material.HasProperty(NameID))
            {
                return;
            }
            switch (parameterType)
            {
                case EPameterType.Float:
                    floatValue = material.GetFloat(NameID);
                    break;
                case EPameterType.Color:
                    colorValue = material.GetColor(NameID);
                    break;
            }
        }

        public int NameID
        {
            get { return Shader.PropertyToID(name); }
        }

        /// <summary>
        /// The same property with a zero value, to sum weighted values on.
        /// </summary>
        public MaterialParameter Zero()
        {
            return new MaterialParameter { name = name, parameterType = parameterType };
        }

        public void Add(MaterialParameter parameter, float weight)
        {
            floatValue += parameter.floatValue * weight;
            colorValue += parameter.colorValue * weight;
        }

        public void SetMaterial(Material material)
        {
            switch (parameterType)
            {
                case EPameterType.Float:
                    material.SetFloat(NameID, floatValue);
                    break;
                case EPameterType.Color:
                    material.SetColor(NameID, colorValue);
                    break;
            }
        }

        public void SetMaterial(MaterialPropertyBlock block)
        {
            switch (parameterType)
            {
                case EPameterType.Float:
                    block.SetFloat(NameID, floatValue);
                    break;
                case EPameterType.Color:
                    block.SetColor(NameID, colorValue);
                    break;
            }
        }
    }
}
