namespace obveza.Tools
{
    /// <summary>
    /// User role, stored as an int in the user record (ROLE). The parts spell the roles in
    /// several ways; each spelling is an alias of the same value.
    /// </summary>
    public enum UserRole
    {
        USERROLE_NONE = 0,
        Untyped = USERROLE_NONE,

        USERROLE_ADMIN = 1,
        Administrator = USERROLE_ADMIN,
        Admin = USERROLE_ADMIN,
        uarmADMIN = USERROLE_ADMIN,
        Администратор = USERROLE_ADMIN,

        USERROLE_ADMINSEC = 2,
        Administrator_IB = USERROLE_ADMINSEC,
        AIB = USERROLE_ADMINSEC,
        uarmAIB = USERROLE_ADMINSEC,

        USERROLE_OPERATOR = 3,
        Operator = USERROLE_OPERATOR,
        uarmOPER = USERROLE_OPERATOR,

        USERROLE_CONTROLLER = 4,
        Controler = USERROLE_CONTROLLER,
    }
}
