/*
 * Lists the channel transforms, each with a Description label and marker attributes (Dummy,
 * Avanti, Quattro, Acc, Gyro, Rms) that group the members. The members have no explicit values, so
 * inserting or reordering one shifts the numbers of all the members after it.
 */
using System;
using System.ComponentModel;
using VelleRel.TrignoAttribute;

namespace VelleRel.TrignoTrigger
{
    [Serializable]
    public enum TransformChannelTypes
    {
        /// <summary>
        /// EMG and the Mag and Quat members carry only Dummy, and none of the Avanti, Quattro, Acc
        /// or Gyro markers.
        /// </summary>
        [Dummy]
        [Description("EMG")]
        EMG,
        [Avanti]
        [Rms]
        [Description("EMG RMS")]
        RMS,

        /// <summary>
        /// The four numbered RMS members are marked Quattro only; plain RMS is marked Avanti and is
        /// the only member marked Rms.
        /// </summary>
        [Quattro]
        [Description("EMG RMS 1")]
        RMS_1,

        [Quattro]
        [Description("EMG RMS 2")]
        RMS_2,

        [Quattro]
        [Description("EMG RMS 3")]
        RMS_3,

        [Quattro]
        [Description("EMG RMS 4")]
        RMS_4,

        /// <summary>
        /// Every Acc and Gyro member carries both Avanti and Quattro.
        /// </summary>
        [Avanti]
        [Quattro]
        [Acc]
        [Description("Acc-X")]
        ACC_X,

        [Avanti]
        [Quattro]
        [Acc]
        [Description("Acc-Y")]
        ACC_Y,

        [Avanti]
        [Quattro]
        [Acc]
        [Description("Acc-Z")]
        ACC_Z,

        [Avanti]
        [Quattro]
        [Gyro]
        [Description("Gyro-X")]
        Gyro_X,

        [Avanti]
        [Quattro]
        [Gyro]
        [Description("Gyro-Y")]
        Gyro_Y,

        [Avanti]
        [Quattro]
        [Gyro]
        [Description("Gyro-Z")]
        Gyro_Z,

        [Dummy]
        [Description("Mag-X")]
        Mag_X,

        [Dummy]
        [Description("Mag-Y")]
        Mag_Y,

        [Dummy]
        [Description("Mag-Z")]
        Mag_Z,


        [Dummy]
        [Description("Quat-W")]
        Quat_W,
        [Dummy]
        [Description("Quat-X")]
        Quat_X,
        [Dummy]
        [Description("Quat-Y")]
        Quat_Y,
        [Dummy]
        [Description("Quat-Z")]
        Quat_Z,
        [Dummy]
        [Description("Quat-Accuracy")]
        Quat_Accuracy
    }
}
