/*
 * Factory entry point: each call returns a new MechatronicModule built around the given client.
 */
using System;
using DXP;
using Melnotro.Designer.Mechatronic.Solidworks.AD;

namespace CSharpPlugin
{
    public class PluginFactory
    {
        public Object InvokePluginFactory(IClient client)
        {
            return new MechatronicModule(client);
        }
    }
}
