-- Zastępstwo SQL Servera (stand-in): dane testowe w PostgreSQL, na które stand-in przekłada
-- bazy SQL Servera. Zakładane od nowa przy każdym starcie (psql jako postgres).
\set ON_ERROR_STOP 1

drop database if exists master with (force);
drop database if exists firma1 with (force);
drop database if exists firma2 with (force);
drop database if exists archiwum with (force);
drop database if exists zastrzezona with (force);
drop role if exists sa;

-- Login programu
create role sa login password 'haslo';

create database master owner sa encoding 'UTF8' template template0;
create database firma1 owner sa encoding 'UTF8' template template0;
create database archiwum owner sa encoding 'UTF8' template template0;
-- Baza, do której login nie może się połączyć
create database zastrzezona encoding 'UTF8' template template0;
revoke connect on database zastrzezona from public;

-- master: lista baz i ich stan, tak jak je czyta zapytanie programu
\c master
set role sa;
create schema dbo;
create view dbo.sysdatabases as
    select datname::text as name from pg_database where not datistemplate and datname <> 'postgres';
create function databasepropertyex(baza text, wlasciwosc text) returns text language sql stable as $$
    select case when datallowconn then 'ONLINE' else 'OFFLINE' end
    from pg_database where datname = baza and lower(wlasciwosc) = 'status'
$$;

-- Właściwości bazy; baza bez inspdm nie jest bazą podmiotu
\c archiwum
set role sa;
create schema sys;
create table sys.extended_properties (class_desc text, name text, value text);

-- firma1: baza podmiotu; firma2 powstaje z niej jako z szablonu
\c firma1
set role sa;
create schema sys;
create table sys.extended_properties (class_desc text, name text, value text);
insert into sys.extended_properties values ('DATABASE', 'inspdm', 'true'), ('DATABASE', 'nazwa', 'Hurtownia Żółw Sp. z o.o.');

create table sl_Magazyn (mag_Id int primary key, mag_Symbol varchar(3), mag_Nazwa varchar(50), mag_Glowny boolean, mag_Status int);
insert into sl_Magazyn values
    (1, 'MAG', 'Magazyn główny', true, 1),
    (3, 'A]B', 'Magazyn przy sklepie', false, 1),
    (7, 'HUR', 'Hurtownia', false, 1),
    (9, 'STA', 'Magazyn zamknięty', false, 0);

-- Zestawienia; typy jak w parametrach cmd_zstEwidIns
create table zst__Ewid (
    zst_Id int primary key,
    zst_Nazwa varchar(255),
    zst_Opis varchar(255),
    zst_Typ int,
    zst_ProgFlagi int,
    zst_User boolean,
    zst_Tresc text,
    zst_Dll varchar(512),
    zst_ProgId varchar(255),
    zst_IdKategorii int,
    zst_DataUzycia timestamp,
    zst_Ikona int,
    zst_TrescDefiniowalne bytea);

-- Licznik identyfikatorów (nazwa własna stand-inu): następny wolny identyfikator tabeli
create table gt_Identyfikator (ide_Tabela varchar(50) primary key, ide_Nastepny int not null);
insert into gt_Identyfikator select 'zst__Ewid', coalesce(max(zst_Id), 0) + 1 from zst__Ewid;

-- Rezerwuje liczba identyfikatorów dla tabeli nazwa i zwraca pierwszy z nich
create procedure spIdentyfikator(nazwa varchar, liczba int, inout wynik int) language plpgsql as $$
begin
    update gt_Identyfikator set ide_Nastepny = ide_Nastepny + liczba where ide_Tabela = nazwa
    returning ide_Nastepny - liczba into wynik;
end $$;

\c master
create database firma2 owner sa template firma1;
\c firma2
update sys.extended_properties set value = 'Sklep Nowak' where name = 'nazwa';
delete from sl_Magazyn;
insert into sl_Magazyn values
    (1, 'MAG', 'Magazyn główny', true, 1),
    (2, 'S]1', 'Sklep', false, 1),
    (4, 'OLD', 'Stary magazyn', false, 0);
