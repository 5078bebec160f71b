namespace Com.Fenretix
{
    // Backup is used to pair customer and worker. assign customer to every the eligible gb_user with backup role.
    public enum EnumUserSpecialRole
    {
        /// <summary>
        /// The default role.
        /// </summary>
        Normal,
        /// <summary>
        /// Used to pair customers and workers, as described above.
        /// </summary>
        Backup,
        Tester,
        Inactive,
        Anonymous,
    }
}
