/*
 * Reports the installed drivers that are not signed by running driverquery with signing
 * information in CSV form and parsing its output. Each data row supplies device name, INF name,
 * signed flag and manufacturer. Rows with fewer than four fields are dropped, and any error
 * returns null rather than an empty result.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using TalleRex.Desktop.Agent.Common.Services;
using TalleRex.EnterpriseServer.Base.WindowsAgent.Infos;
using Microsoft.VisualBasic.FileIO;

namespace TalleRex.Desktop.Agent.Common.Service.Services
{
    public class DriversService : Singleton<DriversService>
    {
        public DeviceInfo_Drivers GetDrivers()
        {
            try
            {
                var drivers = new List<DeviceInfo_DriverInfo>();
                var processResult = Singleton<ProcessService>.Inst.StartProcess( "driverquery", "/si /fo csv", ProcessWindowStyle.Hidden, true, false, true );
                // TextFieldParser handles quoted CSV fields, so a comma inside a quoted value does
                // not split that field.
                using ( var textFieldParser = new TextFieldParser( new StringReader( processResult ) ) )
                {
                    textFieldParser.TextFieldType = FieldType.Delimited;
                    textFieldParser.SetDelimiters( new[] { "," } );

                    // skip first line
                    if ( !textFieldParser.EndOfData )
                        textFieldParser.ReadFields();

                    while ( !textFieldParser.EndOfData ) 
                    {
                        var fields = textFieldParser.ReadFields();
                        if ( fields != null && fields.Length >= 4 )
                        {
                            drivers.Add( new DeviceInfo_DriverInfo
                            {
                                DeviceName = fields[0],
                                InfName = fields[1],
                                IsSigned = fields[2].ToLower() == bool.TrueString.ToLower(),
                                Manufacturer = fields[3]
                            } );
                        }
                    }
                }
                return new DeviceInfo_Drivers
                {
                    Drivers = drivers.Where( o => o.IsSigned == false ).ToArray()
                };
            }
            catch ( Exception e )
            {
                Log.Error( e, $"DriversService.GetDrivers error" );
                return null;
            }
        }
    }
}
