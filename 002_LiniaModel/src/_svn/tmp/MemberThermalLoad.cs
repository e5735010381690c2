using System;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LiniaModel
{
    [Serializable]
    public class MemberThermalLoad : Load
    {
        private Member _Member;
        private float _TopValue;
        private float _BottomValue;

        public MemberThermalLoad(Member member, float topValue, float bottomValue)
        {
            this._Member = member;
            this._TopValue = topValue;
            this._BottomValue = bottomValue;
        }

        public MemberThermalLoad(XElement XMemberThermalLoad)
        {
            _Member = Structure.CurStructure.Members[int.Parse(XMemberThermalLoad.Attribute("member").Value) - 1];
            _TopValue = float.Parse(XMemberThermalLoad.Attribute("topvalue").Value);
            _BottomValue = float.Parse(XMemberThermalLoad.Attribute("bottomvalue").Value);
        }

        public Member Member { get { return _Member; } set { _Member = value; } }
        public float TopValue { get { return _TopValue; } set { _TopValue = value; } }
        public float BottomValue { get { return _BottomValue; } set { _BottomValue = value; } }


        public void Draw(Canvas aCanvas)
        {
        }

        internal void ConvertTo(ModelUnitsC NewUnits)
        {
            TopValue *= Model.CurModel.InputUnits.TempUnit.FactorTo(NewUnits.TempUnit.ShortName);
            BottomValue *= Model.CurModel.InputUnits.TempUnit.FactorTo(NewUnits.TempUnit.ShortName);
        }

        internal XElement GetAsXml()
        {
            XElement XMemberThermalLoad = new XElement("MemberThermalLoad");
            XMemberThermalLoad.SetAttributeValue("member", (Structure.CurStructure != null ? _Member.MemberNumber : -1));
            XMemberThermalLoad.SetAttributeValue("topvalue", _TopValue.ToString());
            XMemberThermalLoad.SetAttributeValue("bottomvalue", _BottomValue.ToString());
            return XMemberThermalLoad;
        }
    }
}
