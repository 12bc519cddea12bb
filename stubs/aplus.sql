-- Stand-in A+ database for the IBM.Data.DB2.iSeries stand-in: an A+ library is a MariaDB database of the same name.
-- CPLCK holds per job (C6SSID) the ERP's request parameters, read as the second column, and the panel's answer (C6RURL).
CREATE DATABASE IF NOT EXISTS APLUS1F01;
CREATE TABLE IF NOT EXISTS APLUS1F01.CPLCK (
  C6SSID CHAR(6) NOT NULL PRIMARY KEY,
  C6PARM VARCHAR(4000) NOT NULL DEFAULT '',
  C6RURL VARCHAR(4000) NOT NULL DEFAULT ''
);
-- The user that conn_aplus in src/Web.config names.
CREATE USER IF NOT EXISTS 'aplus'@'%' IDENTIFIED BY 'aplus';
GRANT ALL ON `APLUS%`.* TO 'aplus'@'%';
